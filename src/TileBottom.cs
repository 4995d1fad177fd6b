/*
 * Grid cell background that plays or stops a particle effect on request. Awake takes the first
 * ParticleSystem found on itself or its children.
 */
using UnityEngine;

public class TileBottom : MonoBehaviour
{

    public int indRow;
    public int indCol;
    ParticleSystem matchEffect;
    

    void Awake()
    {
        if (matchEffect == null)
        {
            matchEffect = GetComponentInChildren<ParticleSystem>();
        }

    }

    public void ConfigureMatchEffect()
    {


    }

    public void PlayMatchEffect()
    {
        matchEffect.Play();
    }

    public void StopMatchEffect()
    {
        matchEffect.Stop();
    }




}
