/*
 * Switches a character between two outfits by activating one of two animator objects, deactivating
 * the other and pointing the DraggableObject's Animator at the active one; MatSettings pairs a
 * material with an emission colour.
 */
using UnityEngine;

public class KafkaDressScript : MonoBehaviour
{
    public Animator NormalKafka;
    public Animator PyjamaKafka;

    public void SwitchToNormalKafka()
    {
        NormalKafka.gameObject.SetActive(true);
        PyjamaKafka.gameObject.SetActive(false);

        GetComponent<DraggableObject>().Animator = NormalKafka;
    }

    public void SwitchToPyjamaKafka()
    {
        NormalKafka.gameObject.SetActive(false);
        PyjamaKafka.gameObject.SetActive(true);

        GetComponent<DraggableObject>().Animator = PyjamaKafka;
    }
}

public class MatSettings
{
    public Material Mat;
    public Color Emission;

    public bool HasEmissionColor()
    {
        return Emission.r + Emission.g + Emission.b > 0;
    }
}
