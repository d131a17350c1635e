/*
 * Plays the move into the courtroom and ends the scene once four conversations there are done. Run
 * dims the old lights while a black image near the player's head fades in. Behind the black it
 * swaps the stages and object sets, places four characters in the courtroom, then fades the new
 * lights and the black image back. All four dialogs share OnSpeechEnded, which counts them in
 * _speeches and starts SceneEnd at four. SceneEnd drops the player through the floor, sets
 * CrazyTownDirector.EndingType and loads the CrazyTown scene.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LenkaConfessionDirector : Director
{
    public Light[] CourtroomLightsBefore;
    public Light[] CourtroomLightsAfter;
    public Image FadeOutBlack;

    public GameObject[] DisableObjects;
    public GameObject[] EnableObjects;
    
    /// <summary>
    /// Counts finished dialogs through OnSpeechEnded; nothing in this class resets it.
    /// </summary>
    private int _speeches;
    
    public override IEnumerator Run()
    {
        _manager.SoundManager.PlaySound(SoundRef.Advocate
               .A_O_Confession_transition, null);
        foreach (var l in CourtroomLightsBefore)
        {
            l.DOIntensity(0, 3f);
        }
        // The head's world point is projected to screen pixels so the UI image can sit over the
        // player; assigning to Vector2 drops the depth component.
        Vector2 playerPos = _manager.Camera.Cam.WorldToScreenPoint(Player.GetHeadPosition());
        FadeOutBlack.gameObject.SetActive(true);
        FadeOutBlack.transform.position = playerPos + new Vector2(0, -90);
        FadeOutBlack.DOColor(Color.black, 3f);
        // Started rather than yielded, so Lenka runs off while Run keeps timing the fade.
        StartCoroutine(WalkToStage(ObjectType.Lenka, StageName.ClosetLenka, Utility.RunSpeed));
        yield return new WaitForSeconds(2f);
        
        _stageManager.AnimNeighbourStagesOut();
        yield return new WaitForSeconds(1f);
        // The 2s and 1s waits together match the 3s colour tween, so stages and objects are
        // swapped once the image has reached black.
        _stageManager.SetStages(new StageName[] { StageName.Courtroom}, StageAnimType.None);
            
        foreach (var o in DisableObjects)
        {
            o.SetActive(false);
        }
            
        foreach (var o in EnableObjects)
        {
            o.SetActive(true);
        }
        
        // Placing the chars in the court
        _manager.SetCharacter(ObjectType.Elsa, StageName.Courtroom);
        _manager.SetCharacter(ObjectType.Judge, StageName.Courtroom);
        _manager.SetCharacter(ObjectType.Gurbachova, StageName.Courtroom);
        _manager.SetCharacter(ObjectType.Warden, StageName.Courtroom);
        
        var elsa = _manager.GetObjectByType(ObjectType.Elsa);
        // Elsa's placed position is kept as the target, she is shifted 1.5 units right, and the
        // walk brings her back so she enters on screen.
        var elsaTargetPos = elsa.transform.localPosition;
        elsa.transform.localPosition += Vector3.right * 1.5f;
        StartCoroutine(elsa.WalkTo(elsaTargetPos, Utility.DefaultWalkSpeed));
        yield return null;
        foreach (var l in CourtroomLightsAfter)
        {
            l.gameObject.SetActive(true);
            // Each light's set-up intensity is read before it is zeroed, so that value becomes the
            // target of the 4s fade.
            var oldIntensity = l.intensity;
            l.intensity = 0;
            l.DOIntensity(oldIntensity, 4f);
        }
        // The image is deactivated only after it has fully cleared.
        FadeOutBlack.DOColor(Color.clear, 4f).OnComplete(() => FadeOutBlack.gameObject.SetActive(false));
        
        // Only the count matters, so the four dialogs can finish in any order.
        AddPlayerDialog(ObjectType.Elsa, "ConfessionElsa", OnSpeechEnded);
        AddPlayerDialog(ObjectType.Judge, "ConfessionJudge", OnSpeechEnded);
        AddPlayerDialog(ObjectType.Gurbachova, "ConfessionGrubachova", OnSpeechEnded);
        AddPlayerDialog(ObjectType.Warden, "ConfessionWarden", OnSpeechEnded);
        
        Player.SetEnabled(true);
        Player.Draggable = false;
        _manager.SetCanInteract(true);
    }

    private void OnSpeechEnded()
    {
        _speeches++;
        if (_speeches >= 4)
        {
            StartCoroutine(SceneEnd());
        }
    }

    private IEnumerator SceneEnd()
    {
        StopInteraction();
        yield return new WaitForSeconds(0.4f);
        var elsa = _manager.GetObjectByType(ObjectType.Elsa);
        StartCoroutine(elsa.WalkTo(elsa.transform.localPosition + Vector3.right * 4, Utility.DefaultWalkSpeed));
        // Finds every active light in the scene, including the courtroom lights faded in by Run,
        // and dims each after a 0.5s delay.
        var lights = FindObjectsOfType<Light>();
        foreach (var l in lights)
        {
            l.DOIntensity(0, 3.5f).SetDelay(0.5f);
        }

        Player.SaveTransform();
        yield return new WaitForSeconds(2.5f);
        yield return FallThroughFloor();
        yield return new WaitForSeconds(2f);
        // Set before LoadScene, while this scene's objects still exist.
        CrazyTownDirector.EndingType = EndingType.LenkaConfession;
        SceneManager.LoadScene("CrazyTown");
    }
}
