/*
 * Moves this object vertically with the player, offset according to how fast the player is set to
 * fall; x and z stay fixed. The player's death switches follow off.
 */
using UnityEngine;

public class FollowPlayer : MonoBehaviour 
{
    public float deadzone = 3f;
    public float speed = 1f;
    public bool follow = true;

    protected Transform target;
    protected float offset;
    
    void Start()
    {
        target = PlayerController.Instance.transform;
    }

    void Update()
    {
        if (follow)
        {
            Vector3 position = transform.position;

            // The offset drifts down when fall control is above 1 and up when it is below. It is
            // clamped between 2 units below the target and level with it.
            offset += (1f - PlayerController.Instance.GetFallControlSpeed()) * Time.deltaTime * speed;
            offset = Mathf.Clamp(offset, -2f, 0f);
            position.y = target.position.y + offset;
            
            transform.position = position;            
        }
    }
}
