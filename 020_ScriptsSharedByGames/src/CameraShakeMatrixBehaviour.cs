using System.Collections;
using UnityEngine;

/// <summary>
/// Shakes what it is on (the camera) for a while: each frame it moves by up to magnitude from
/// where it rests, easing out to rest at the end.
/// </summary>
public class CameraShakeMatrixBehaviour : MonoBehaviour
{
    private Coroutine shake;
    private Vector3 rest;

    public void Shake(float duration, float magnitude)
    {
        if (shake != null)
            StopCoroutine(shake);
        else
            rest = transform.localPosition;
        shake = StartCoroutine(Shake_Routine(duration, magnitude));
    }

    private IEnumerator Shake_Routine(float duration, float magnitude)
    {
        var random = new System.Random();
        for (float elapsed = 0f; elapsed < duration; elapsed += Time.deltaTime)
        {
            float strength = magnitude * (1f - elapsed / duration);
            transform.localPosition = rest + new Vector3((float)(random.NextDouble() * 2 - 1) * strength, (float)(random.NextDouble() * 2 - 1) * strength);
            yield return null;
        }
        transform.localPosition = rest;
        shake = null;
    }
}
