/*
 * On screens at least 2.15 times wider than tall, switches the two object lists, moves this
 * RectTransform's anchors to a fixed pixel area and rescales the listed objects; narrower screens
 * get the opposite toggles and no anchor or scale change.
 */
using UnityEngine;

public class ScaleOnIPhoneX : MonoBehaviour
{
    public Vector3[] m_scaleFactors;
    [SerializeField] GameObject[] m_objectsToScale;
    [SerializeField] GameObject[] m_objectToDisable;
    [SerializeField] GameObject[] m_objectToEnable;

    void Start()
    {
        if (Camera.main.aspect >= 2.15f)
        {
            foreach (GameObject go in m_objectToDisable)
                go.SetActive(false);
            foreach (GameObject go in m_objectToEnable)
                go.SetActive(true);

            RectTransform t = GetComponent<RectTransform>();
            Rect area = new Rect(130, 50, 2176f, 1075f);
            Vector2 anchorMin = area.position;
            Vector2 anchorMax = area.position + area.size;
            // Pixel values become anchor fractions of the current screen, e.g. on 2436×1125
            // anchorMin is about (0.053, 0.044) and anchorMax about (0.947, 1.0).
            anchorMin.x /= Screen.width;
            anchorMin.y /= Screen.height;
            anchorMax.x /= Screen.width;
            anchorMax.y /= Screen.height;
            t.anchorMin = anchorMin;
            t.anchorMax = anchorMax;

            for (int i = 0; i < m_objectsToScale.Length; i++)
            {
                // m_scaleFactors is read by the same index, so it needs at least as many entries
                // as m_objectsToScale.
                m_objectsToScale[i].transform.localScale = m_scaleFactors[i];
            }
        }
        else
        {
            foreach (GameObject go in m_objectToDisable)
                go.SetActive(true);
            foreach (GameObject go in m_objectToEnable)
                go.SetActive(false);
        }
    }
}
