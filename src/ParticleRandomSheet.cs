/*
 * Picks a particle texture-sheet start frame by id, setting it to id times _factor; id 32 gives a
 * start frame value of 0.5.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ParticleRandomSheet : MonoBehaviour
{
    ParticleSystem.TextureSheetAnimationModule _textureSheetAnimation;
    const float _factor = 0.015625f;

    void Awake()
    {
        _textureSheetAnimation = GetComponent<ParticleSystem>().textureSheetAnimation;
    }

    void Start()
    {

    }

    public void SetTexturebyId(int id)
    {
        _textureSheetAnimation.startFrame = new ParticleSystem.MinMaxCurve(id * _factor);
    }
}
