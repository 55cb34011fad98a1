/*
 * Common base type for screens, with no members of its own.
 */
using UnityEngine;

namespace PriroRex
{
    public abstract class BaseScreen : MonoBehaviour
    {
    }
}
