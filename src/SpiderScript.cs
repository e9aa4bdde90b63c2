/*
 * Moves a UI spider up on request and then bounces it back to its start. MoveUp is ignored while a
 * rise is under way. Otherwise it stops any running tween, plays the up clip and rises linearly.
 * MoveUpComplete then plays the down clip and eases back over half a second.
 */
using UnityEngine;

public class SpiderScript : MonoBehaviour
{
    public AudioClip _slideUpClip;
    public AudioClip _slideDownClip;

    private AudioSource _audioSource;
    private float _maxDistance;
    private Vector3 _startPosition;
    private Vector3 _movedUpPosition;
    private bool _movingUp;
    private Transform canvasTransform;
    
    private void Start()
    {
        _audioSource = GetComponent<AudioSource>();
        canvasTransform = GetComponentInParent<Canvas>().transform;
        _startPosition = transform.position;
        // The rise is 250 units times the canvas's x scale, so it scales with the canvas.
        _movedUpPosition = _startPosition + new Vector3(0.0f, 250.0f * canvasTransform.localScale.x, 0.0f);
        _maxDistance = Vector3.Distance(_movedUpPosition, _startPosition);
    }

    public void MoveUp()
    {
        if (!_movingUp)
        {
            iTween.Stop(gameObject);

            _audioSource.Stop();
            _audioSource.clip = _slideUpClip;
            _audioSource.Play();

            _movingUp = true;
            float myDistance = Vector3.Distance(_movedUpPosition, transform.position);
            // The duration is proportional to the distance left, so a rise starting halfway up
            // takes 0.125 seconds instead of 0.25.
            iTween.MoveTo(gameObject, iTween.Hash("position", _movedUpPosition, "time", 0.25f * (myDistance/_maxDistance), "EaseType", iTween.EaseType.linear, "oncomplete", "MoveUpComplete"));
        }
    }

    public void MoveUpComplete()
    {
        _movingUp = false;

        _audioSource.Stop();
        _audioSource.clip = _slideDownClip;
        _audioSource.Play();

        iTween.MoveTo(gameObject, iTween.Hash("position", _startPosition, "time", .5f, "EaseType", iTween.EaseType.easeOutBounce));
    }
}
