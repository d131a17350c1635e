using UnityEngine;
using UnityEngine.Events;

public class StepSignalHandler : MonoBehaviour
{
    public UnityEvent OnStep;
    
    public bool Female;
    public bool Small;
    public bool Big;
    public bool Mid;

    public void Step()
    {
        OnStep.Invoke();
        GameManager.Instance.SoundManager.PlaySound(GetStepSound(), transform.position);
    }

    /// <summary>
    /// Order of checks: Female (Big, then Mid), then Big, then Mid, then Small, then the default man
    /// step. Big always shakes the camera, whatever sound is chosen.
    /// </summary>
    private SoundId GetStepSound()
    {
        if (Big) GameManager.Instance.Camera.CameraShake(.1f, 0, .02f);
        
        if (Female) return Big ? SoundRef.Law.L_O_Lena_walk_L : Mid ? SoundRef.Law.L_O_Lena_walk_M : SoundRef.General.G_O_Walk_woman;

        if (Big) return SoundRef.Law.L_O_Attorney_walk_L;
        if (Mid) return Female ? SoundRef.Law.L_O_Lena_walk_M : SoundRef.Law.L_O_Attorney_walk_M;
        if (Small) return SoundRef.Advocate.A_O_LittleLawyer_walk;
        return SoundRef.General.G_O_Walk_man;
    }
}
