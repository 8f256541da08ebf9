/*
 * Pops the object's scale: each Pop starts a coroutine on the given host whose callback sets
 * localScale to defaultScale times the value it is passed, after stopping the previous pop.
 */
using UnityEngine;

namespace CT
{
  public class CT_PopScaleBehaviour : MonoBehaviour
  {

    Coroutine scaleRoutine;
    [SerializeField] float popDuration;
    [SerializeField] AnimationCurve popCurve;
    [SerializeField] Vector3 defaultScale = Vector3.one;

    public void Pop (MonoBehaviour host)
    {
      if (scaleRoutine != null)
        host.StopCoroutine (scaleRoutine);

      scaleRoutine = host.StartCoroutine (CoroutineUtility.CurveRoutine (popDuration, popCurve, (t, v) => {
        transform.localScale = defaultScale * v;
      }));
    }
  }
}
