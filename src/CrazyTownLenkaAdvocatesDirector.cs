/*
 * Runs the Lenka-and-advocates ending as a sub-director. Run builds the kitchen, plays the
 * prologue and the shared confusion animation, and queues Lenka's opening dialogue. When it ends,
 * AfterLenkaDialog lays out hallway, kitchen and Law1, shows small advocates on hallway and Law1
 * in pairs, and makes each one selectable. Selecting one plays its stage's line, marks that line
 * seen and turns every advocate on that stage into one that floats away when dragged and released.
 * Doors first play the stage's line if it was never heard, then hand over to CrazyTownDirector's
 * door decision.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;

public class CrazyTownLenkaAdvocatesDirector : Director
{
    [Header("SmallAdvocates")]
    public DraggableObject[] SmallAdvocatesHallway;
    public DraggableObject[] SmallAdvocatesLaw1;
    
    /// <summary>
    /// SmallAdvocateSelected sets these. A door used on Hallway or Law1 while its flag is false
    /// plays that stage's line first.
    /// </summary>
    private bool _releaseSeen;
    private bool _postponeSeen;

    private CrazyTownDirector _crazyTownDirector;
    public void Init(CrazyTownDirector director)
    {
        _crazyTownDirector = director;
    }
    
    public override IEnumerator Run()
    {
        ExecutionDirector.EndingCharacter = CrazyTownEndingCharacter.Lenka;
        
        // Stage and character creation
        _stageManager.SetStages(new[] {StageName.Kitchen}, StageAnimType.None);
        _stageManager.ActivateStage(StageName.Kitchen);
        _manager.SetCharacter(ObjectType.Lenka, StageName.Kitchen, true);
        _manager.GetObjectByType(ObjectType.Lenka).transform.localScale = Vector3.one * LenkaEscapeEndDirector.FinalScale;

        // Prologue
        yield return _manager.PrologueManager.Prologue("Trial/prologue_insane", StageName.Kitchen);
        
        StartCoroutine(_crazyTownDirector.PlayConfusionAnim());
        yield return new WaitForSeconds(2.4f);
        
        StartCoroutine(_crazyTownDirector.LenkaAnim.Run());

        AddPlayerDialog(ObjectType.Lenka, "CrazytownStartLenkaAdvocates", AfterLenkaDialog, false);
        
        ResumeInteraction();
    }

    private IEnumerator AfterLenkaDialog()
    {
        StopInteraction();
        yield return new WaitForSeconds(0.2f);
        
        // Prepare for the next scene
        _stageManager.SetStages(new[] { StageName.Hallway, StageName.Kitchen, StageName.Law1 },
            StageAnimType.AnimBothSides);
        
        // Show advocates
        for (var i = 0; i < SmallAdvocatesHallway.Length; i++)
        {
            // Index i is shared by both arrays, so SmallAdvocatesLaw1 needs at least as many
            // entries as SmallAdvocatesHallway. Each pair appears together, 0.2 s before the next
            // pair.
            _manager.SetCharacterSpecial(SmallAdvocatesHallway[i], StageName.Hallway, true);
            _manager.SetCharacterSpecial(SmallAdvocatesLaw1[i], StageName.Law1, true);
            yield return new WaitForSeconds(0.2f);
        }
        
        ResumeInteraction();

        foreach (var advocate in SmallAdvocatesHallway)
        {
            AddAction(ObjectType.Player, advocate, SmallAdvocateSelected, true);
        }
        
        foreach (var advocate in SmallAdvocatesLaw1)
        {
            AddAction(ObjectType.Player, advocate, SmallAdvocateSelected, true);
        }
        
        // Add actions to doors
        AddDoorDecisionAction(_crazyTownDirector.DoorLeft, "CrazytownConfirmPostponeAdvocateLaw", CrazyTownEndingDoor.Postponed);
        AddDoorDecisionAction(_crazyTownDirector.DoorRight, "CrazytownConfirmReleaseAdvocateLaw", CrazyTownEndingDoor.ApparentRelease);
    }

    private IEnumerator SmallAdvocateSelected(DraggableObject arg1, DraggableObject arg2)
    {
        // The first of the two objects that is a small advocate, checked in argument order, is
        // passed to ChangeCharacter before the line plays.
        if (arg1.ObjectType == ObjectType.SmallAdvocate)
        {
            _manager.ChangeCharacter(arg1);
        } else if (arg2.ObjectType == ObjectType.SmallAdvocate)
        {
            _manager.ChangeCharacter(arg2);
        }

        var node = "";

        switch (CurrentStage)
        {
            // In the kitchen no line plays and no flag is set.
            case StageName.Kitchen:
                yield break;
            
            case StageName.Hallway:
                node = "CrazytownLenkaAdvocatesPostpone";
                _postponeSeen = true;
                foreach (var advocate in SmallAdvocatesHallway)
                {
                    // Waits one frame per advocate before clearing its actions and giving it a
                    // drag interaction that calls Float. A stage with n advocates therefore takes
                    // n frames before the dialogue starts.
                    yield return null;
                    ResetActions(advocate);
                    advocate.Actions.OnDragActionsInteraction = new Interaction()
                    {
                        Invokable = () => Float(advocate)
                    };
                }
                break;
            
            case StageName.Law1:
                node = "CrazytownLenkaAdvocatesApparentRelease";
                _releaseSeen = true;
                foreach (var advocate in SmallAdvocatesLaw1)
                {
                    yield return null;
                    ResetActions(advocate);
                    advocate.Actions.OnDragActionsInteraction = new Interaction()
                    {
                        Invokable = () => Float(advocate)
                    };
                }
                break;
        }
        yield return Dialogue(node);
    }

    /// <summary>
    /// The advocate stops being draggable and stays where it is released. Its float-away motion is
    /// attached to the deselect event, so it starts on the next release.
    /// </summary>
    private void Float(DraggableObject advocate)
    {
        advocate.Draggable = false;
        advocate.DontReturnOnDeselect = true;
        advocate.ReturnToDefaultParent();
        advocate.OnDeselected.AddListener(() =>
        {
            // Rotate the advocate around the y-axis  
            advocate.transform.DOBlendableRotateBy(new Vector3(0, 259, 0), 3, RotateMode.LocalAxisAdd)
                .SetEase(Ease.InOutSine);

            // Rotate the advocate around the x and z-axis
            advocate.transform.DOBlendableRotateBy(new Vector3(-145, 0, -3), 3, RotateMode.Fast)
                .SetEase(Ease.InOutQuint)
                .SetDelay(1);

            // Move up
            var floatTarget = advocate.DefaultPos + new Vector3(0, 3f, 0);

            // The advocate rises 3 units above DefaultPos over 5 s while the two blended rotations
            // run. Only then do the endless loops begin. Yaw rocks toward -95 + 25·(Time.time mod
            // 5), a value from -95 up to just below 30; at Time.time 12.4 that is -95 + 25·2.4 =
            // -35. The 5 s rotation loop and the 5.5 s bob drift out of step.
            advocate.transform.DOLocalMove(floatTarget, 5.0f)
                .SetEase(Ease.InOutSine)
                .OnComplete(() =>
                {
                    // Loop the back and forth rotation
                    advocate.transform.DORotate(
                            new Vector3(-145, -95f + 25f*(Time.time % 5), -3),
                            5, RotateMode.Fast)
                        .SetEase(Ease.InOutSine)
                        .SetLoops(-1, LoopType.Yoyo);

                    // Loop the up and down movement
                    advocate.transform.DOLocalMove(floatTarget + Vector3.down * 0.2f, 5.5f)
                        .SetEase(Ease.InOutSine)
                        .SetLoops(-1, LoopType.Yoyo);
                });
        });
    }

    private void AddDoorDecisionAction(DraggableObject doorDraggable, string dialogNode, CrazyTownEndingDoor endingDoor)
    {
        AddAction(ObjectType.Player, doorDraggable, Invoke, false);
        return;

        IEnumerator Invoke(DraggableObject obj1, DraggableObject obj2)
        {
            // Both advocate arrays must be non-empty, because their first advocate speaks the
            // unheard line.
            if (CurrentStage == StageName.Law1 && !_releaseSeen)
            {
                _manager.ChangeCharacter(SmallAdvocatesLaw1[0]);
                yield return Dialogue("CrazytownLenkaAdvocatesApparentRelease");
            }

            if (CurrentStage == StageName.Hallway && !_postponeSeen)
            {
                _manager.ChangeCharacter(SmallAdvocatesHallway[0]);
                yield return Dialogue("CrazytownLenkaAdvocatesPostpone");
            }
            
            ExecutionDirector.EndingDoor = endingDoor;
            yield return _crazyTownDirector.DoorDecisionActionGeneral(dialogNode, doorDraggable, endingDoor);
        }
    }
}
