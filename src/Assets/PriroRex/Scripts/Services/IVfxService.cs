using UnityEngine;

namespace PriroRex
{
    public interface IVfxService
    {
        void Play(VfxType type, Vector3 position, Quaternion rotation);
    }
}
