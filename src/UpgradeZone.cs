/*
 * Opens the upgrade menu the first time the player touches this trigger while on ground; later
 * touches do nothing.
 */
using UnityEngine;

public class UpgradeZone : MonoBehaviour 
{
    protected bool hasBeenUsed;

    void OnTriggerStay2D(Collider2D collision)
    {
        if (!hasBeenUsed && collision.CompareTag("Player") && PlayerController.Instance.IsGrounded())
        {
            hasBeenUsed = true;
            GameController.Instance.ShowUpgradeMenu();
        }
    }
}
