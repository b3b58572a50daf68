/*
 * Holds an opacity value, limited to 0–1 in the inspector; nothing else.
 */
using UnityEngine;
using UnityEngine.UI;

public class LerperOpacity : MonoBehaviour
{
    [Range(0, 1)]
    public float opacity = 1;

    
}
