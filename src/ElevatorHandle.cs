/*
 * Turns a click on an up or down handle into an elevator move. Index 0 is treated as the top floor
 * and the last index as the bottom, and at either end a conversation starts instead of a move.
 */
using UnityEngine;

public class ElevatorHandle : ClickableObject, IClickable
{
    public CustomGlobalEnums.DirectionsEnum direction;

    private ElevatorScript elevatorScript;
    private ProtagonistController protagonist;

    private void Start()
    {
        // Needs an object tagged Elevator that has an ElevatorScript to be present when Start
        // runs.
        elevatorScript = GameObject.FindGameObjectWithTag("Elevator").GetComponent<ElevatorScript>();
        interactionManager = InteractionManager.FindInteractionManager();
        protagonist = InteractionManager.FindProtagonist();
        dialogueRepository = InteractionManager.FindDialogueRepository();
    }

    public void Use(string name = null)
    {
        // Clicks during travel are dropped, so a handle can never reverse the car in mid-trip.
        if (elevatorScript.isMoving())
        {
            return;
        }

        if (direction == CustomGlobalEnums.DirectionsEnum.Up)
        {
            if (elevatorScript.currentPositionIndex == 0 && !elevatorScript.isMoving())
            {
                dialogueRepository.StartConversation("ElevatorTopFloorComment");
            }
            else
            {
                elevatorScript.MoveUp();
            }
        }
        else if (direction == CustomGlobalEnums.DirectionsEnum.Down)
        {
            if (elevatorScript.currentPositionIndex == elevatorScript.positions.Length - 1 && !elevatorScript.isMoving())
            {
                dialogueRepository.StartConversation("ElevatorBottomFloorComment");
            }
            else
            {
                elevatorScript.MoveDown();
            }
        }
    }
}
