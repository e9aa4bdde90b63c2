/*
 * Spawns one help arrow for a shape and a machine in two steps. PrepareMachineTutorial stores the
 * pair and arms a flag. StartMachineTutorial then creates the arrow once and disarms the flag, and
 * StopMachineTutorial destroys the arrow.
 */
using UnityEngine;

public class MachineTutorialManager : MonoBehaviour 
{
    public GameObject tutorialArrowPrefab;
    private bool doInitialiseTutorial = false;

    private Shape tutorialShape;
    private GameObject tutorialMachine;

    private GameObject currentHelpArrow;

    public void PrepareMachineTutorial(Shape shape, GameObject machine)
    {
        doInitialiseTutorial = true;
        tutorialShape = shape;
        tutorialMachine = machine;
    }

    public void StartMachineTutorial()
    {
        // Without a prior Prepare call, or after an arrow has already been made from it, this call
        // does nothing.
        if (doInitialiseTutorial)
        {
            currentHelpArrow = Instantiate(tutorialArrowPrefab);
            currentHelpArrow.GetComponent<HelpingArrow>().SetupHelpArrow(tutorialShape, tutorialMachine);

            doInitialiseTutorial = false;
        }
    }

    public void StopMachineTutorial()
    {
        if (currentHelpArrow != null)
        {
            Destroy(currentHelpArrow);
            currentHelpArrow = null;
        }
    }
}
