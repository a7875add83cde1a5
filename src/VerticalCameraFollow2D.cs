/*
 * Each LateUpdate, moves the attached camera in X and Y toward a target plus an offset, clamped to
 * a rectangle of allowed positions, and keeps its Z. With no target, it searches for an object by
 * tag at most every half second of unscaled time. Configure and SetTarget replace the limits and
 * the target at runtime.
 */
using UnityEngine;

[DisallowMultipleComponent]
[RequireComponent(typeof(Camera))]
public sealed class VerticalCameraFollow2D : MonoBehaviour
{
    [SerializeField]
    private Transform target;
    [SerializeField]
    private string targetTag = "Player";
    [SerializeField]
    private float minCameraX;
    [SerializeField]
    private float maxCameraX = 202f;
    [SerializeField]
    private float minCameraY = -3f;
    [SerializeField]
    private float maxCameraY = 10f;
    [SerializeField]
    private float horizontalOffset;
    [SerializeField]
    private float verticalOffset = 1.8f;
    [SerializeField]
    private float smoothTime = 0.22f;

    private Vector2 followVelocity;
    private float nextSearchTime;

    public void Configure(float minX, float maxX, float minY, float maxY, float offsetX, float offsetY, float smooth, string playerTag)
    {
        minCameraX = minX;
        // Raising the max to at least the min keeps Mathf.Clamp's range valid; for example, minX
        // 10 and maxX 5 pin X at 10.
        maxCameraX = Mathf.Max(minX, maxX);
        minCameraY = minY;
        maxCameraY = Mathf.Max(minY, maxY);
        horizontalOffset = offsetX;
        verticalOffset = offsetY;
        // The 0.01 floor keeps SmoothDamp from getting a zero or negative smoothing time.
        smoothTime = Mathf.Max(0.01f, smooth);
        targetTag = string.IsNullOrEmpty(playerTag) ? "Player" : playerTag;
    }

    public void SetTarget(Transform followTarget)
    {
        target = followTarget;
        // Resetting the velocity stops speed built up toward the old target from carrying into the
        // new follow.
        followVelocity = Vector2.zero;
    }

    private void LateUpdate()
    {
        if (target == null)
        {
            TryFindPlayer();
        }

        // Checked again because the tag search is throttled or may find nothing.
        if (target == null)
        {
            return;
        }

        Vector3 currentPosition = transform.position;
        Vector2 desiredPosition = new Vector2(
            Mathf.Clamp(target.position.x + horizontalOffset, minCameraX, maxCameraX),
            Mathf.Clamp(target.position.y + verticalOffset, minCameraY, maxCameraY));
        Vector2 smoothedPosition = Vector2.SmoothDamp(
            new Vector2(currentPosition.x, currentPosition.y),
            desiredPosition,
            ref followVelocity,
            smoothTime);

        // Z comes from the current position, so the camera keeps its depth.
        transform.position = new Vector3(smoothedPosition.x, smoothedPosition.y, currentPosition.z);
    }

    private void TryFindPlayer()
    {
        if (Time.unscaledTime < nextSearchTime)
        {
            return;
        }

        // Set before the tag check and the search, so an empty tag or a failed lookup is also
        // retried only after 0.5 seconds.
        nextSearchTime = Time.unscaledTime + 0.5f;

        if (string.IsNullOrEmpty(targetTag))
        {
            return;
        }

        try
        {
            GameObject player = GameObject.FindGameObjectWithTag(targetTag);
            if (player != null)
            {
                target = player.transform;
            }
        }
        catch (UnityException)
        {
            // 사용하지 않는 Player 태그는 무시하고 명시 대상을 기다린다.
        }
    }
}
