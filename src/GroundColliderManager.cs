/*
 * Fits a floor box collider and four wall box colliders to the area the main camera sees at
 * viewport depth 14, once, at Start. The four viewport corners are projected into world space,
 * pulled in from the sides on screens wider than 2:1, and the walls and floor are then sized and
 * centred from those corners.
 */
using UnityEngine;

public class GroundColliderManager : MonoBehaviour 
{
    [SerializeField]
    private BoxCollider groundCollider;
    [SerializeField]
    private BoxCollider[] sideColliders;

	void Start () 
    {
        float squarePaddingPercentage = 0f;

        // Only screens wider than 2:1 get side padding. For example, aspect 2.4 gives ((2.4 /
        // 1.778) - 1) / 2.3 ≈ 0.152, so the corners sit about 15% in from each side of the
        // viewport.
        if (Camera.main.aspect > 2f)
        {
            squarePaddingPercentage = ((Camera.main.aspect / (16f / 9f)) - 1f) / 2.3f;
        }

        Vector3 bottomLeft = Camera.main.ViewportToWorldPoint(new Vector3(0f + squarePaddingPercentage, 0f, 14f));
        Vector3 bottomRight = Camera.main.ViewportToWorldPoint(new Vector3(1f - squarePaddingPercentage, 0f, 14f));
        Vector3 topLeft = Camera.main.ViewportToWorldPoint(new Vector3(0f + squarePaddingPercentage, 1f, 14f));
        Vector3 topRight = Camera.main.ViewportToWorldPoint(new Vector3(1f - squarePaddingPercentage, 1f, 14f));

        // Wall lengths along z come from the left-to-right corner difference, and lengths along x
        // come from the bottom-to-top one, so screen width is read along world z and screen height
        // along world x. The array needs at least four colliders.
        sideColliders[0].size = new Vector3(1f, 6f, Mathf.Abs(topLeft.z - topRight.z));
        // Walls 0 and 2 sit at the x of the bottom and top edges, each offset by 0.25. Walls 1 and
        // 3 sit at the z of the left and right edges.
        sideColliders[0].center = new Vector3(bottomLeft.x + 0.25f, 3f, 0f);
        sideColliders[1].size = new Vector3(Mathf.Abs(bottomLeft.x - topLeft.x), 6f, 1f);
        sideColliders[1].center = new Vector3(0f, 3f, bottomLeft.z);
        sideColliders[2].size = new Vector3(1f, 6f, Mathf.Abs(topLeft.z - topRight.z));
        sideColliders[2].center = new Vector3(topLeft.x - 0.25f, 3f, 0f);
        sideColliders[3].size = new Vector3(Mathf.Abs(bottomLeft.x - topLeft.x), 6f, 1f);
        sideColliders[3].center = new Vector3(0f, 3f, bottomRight.z);

        // Only x and z of the floor centre are reset; its existing y is kept.
        Vector3 newGroundColliderCenter = groundCollider.center;
        newGroundColliderCenter.x = 0f;
        newGroundColliderCenter.z = 0f;
        groundCollider.center = newGroundColliderCenter;
        // Floor size is twice the distance from the bottom-left corner to x 0.5 and z -0.5, with a
        // fixed thickness of 0.1.
        groundCollider.size = new Vector3(Mathf.Abs(bottomLeft.x - 0.5f) * 2f, 0.1f, Mathf.Abs(bottomLeft.z + 0.5f) * 2f);
	}
}
