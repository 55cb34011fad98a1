/*
 * In each late update, aligns the object's forward direction with the main camera's.
 */
using UnityEngine;

namespace PriroRex
{
    public class Billboard : MonoBehaviour
    {
        private void LateUpdate()
        {
            transform.forward = Camera.main.transform.forward;
        }
    }
}
