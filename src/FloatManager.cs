/*
 * Bobs each listed Floater up and down around its starting local position on one shared clock.
 * Start copies every floater into a parallel struct array with randomised speed, phase and height,
 * so Floaters must be filled before Start runs. Update computes all positions first, then writes
 * them to the transforms.
 */
using UnityEngine;

public class FloatManager : MonoBehaviour
{
    private FloaterStruct[] _data;
    public Floater[] Floaters;

    private float _t;

    void Start()
    {
        _data = new FloaterStruct[Floaters.Length];

        for (int i = 0; i < _data.Length; i++)
        {
            Floater floater = Floaters[i];
            _data[i] = new FloaterStruct()
            {
                CenterPos = floater.transform.localPosition,
                Pos = floater.transform.localPosition,
                Speed = Random.Range(0.8f, 1.2f) * floater.Speed,
                Phase = Random.Range(0f, 3.14f),
                Amount = Random.Range(0.1f, 0.2f) * floater.Amount
            };
        }
    }
    
    void Update()
    {
        _t += Time.deltaTime;
        
        for (int i = 0; i < _data.Length; i++)
        {
            FloaterStruct data = _data[i];
            
            // Example: Amount 0.15, Speed 1, Phase 0 puts the floater 0.15 above centre at t ≈
            // 1.57 and 0.15 below at t ≈ 4.71.
            data.Pos = data.CenterPos + Vector3.up * (data.Amount * Mathf.Sin(_t * data.Speed + data.Phase));
            _data[i] = data;
        }
        
        for (int i = 0; i < _data.Length; i++)
        {
            Floaters[i].transform.localPosition = _data[i].Pos;
        }
    }

    public void Reset()
    {
        Floaters = FindObjectsOfType<Floater>();
    }
}
