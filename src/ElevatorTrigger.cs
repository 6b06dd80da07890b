/*
 * Makes the elevator handles clickable only while a 2D collider is inside this trigger, by
 * toggling each listed controller's BoxCollider2D.
 */
using UnityEngine;
 
public class ElevatorTrigger : MonoBehaviour
{
    public GameObject[] elevatorControllers;
 
    void OnTriggerEnter2D() {
        Debug.Log("Target entered elvator!");
        this.EnableHandles(true);
    }
 
    void OnTriggerExit2D() {
        Debug.Log("Target exited elvator!");
        this.EnableHandles(false);
    }

    void EnableHandles(bool enable)
    {
        if (elevatorControllers != null) {
            foreach (GameObject elevatorController in elevatorControllers) {
                elevatorController.GetComponent<BoxCollider2D>().enabled = enable;
            }
        }
    }
}
