/*
 * An empty abstract MonoBehaviour base type for popups that adds no members.
 */
using UnityEngine;

namespace XR
{
    public abstract class XR_PopupBase : MonoBehaviour
    {
    
    }
}
