/*
 * Runs the courtroom scene: it shows the stage, brings in four characters 0.3 seconds apart while
 * the prologue plays, and then lets the player talk to the Judge. When that dialogue ends, a hole
 * effect plays, the floor gives way and the Advocate scene loads with ComingFromCourtroom set.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CourtroomDirector : Director
{
    public ParticleSystem HoleEffect;

    public override IEnumerator Run()
    {
        _stageManager.SetStages(new StageName[] { StageName.Courtroom }, StageAnimType.None);
        _stageManager.ActivateStage(StageName.Courtroom);

        // init characters
        StartCoroutine(InitCharacters());

        yield return _manager.PrologueManager.Prologue("Trial/prologue_courtroom", StageName.Courtroom);

        // The Judge dialogue is the only interaction registered, so it is the one way forward
        // apart from the key shortcut in Update.
        AddAction(ObjectType.Player, ObjectType.Judge, () =>
        {
            StartCoroutine(Dialogue("Courtroom", AfterDialog));
        });

        _manager.SetCanInteract(true);
    }

    /// <summary>
    /// Started without waiting, so the characters appear one by one while the prologue runs.
    /// </summary>
    IEnumerator InitCharacters()
    {
        _manager.SetCharacter(ObjectType.Judge, StageName.Courtroom, true);
        
        yield return new WaitForSeconds(0.3f);

        _manager.SetCharacter(ObjectType.Guard1, StageName.Courtroom, true);

        yield return new WaitForSeconds(0.3f);

        _manager.SetCharacter(ObjectType.Guard2, StageName.Courtroom, true);

        yield return new WaitForSeconds(0.3f);

        _manager.SetCharacter(ObjectType.Warden, StageName.Courtroom, true);
    }

    IEnumerator AfterDialog()
    {
        StopInteraction();
        // Waits one frame after stopping interaction before the hole effect is turned on.
        yield return null;

        HoleEffect.gameObject.SetActive(true);
        HoleEffect.Play();

        yield return FallThroughFloor();

        AdvocateStartScript.ComingFromCourtroom = true;
        SceneManager.LoadScene("Advocate");
    }

    void Update()
    {
        // Holding Left Control and pressing F loads the Advocate scene right away, with the same
        // flag that AfterDialog sets.
        if (Input.GetKeyDown(KeyCode.F) && Input.GetKey(KeyCode.LeftControl))
        {
            AdvocateStartScript.ComingFromCourtroom = true;
            SceneManager.LoadScene("Advocate");
        }
    }
}
