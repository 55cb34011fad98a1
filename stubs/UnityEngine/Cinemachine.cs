// Stand-in for Cinemachine and SceneManager: the camera keeps its offset to its Follow target,
// impulses are recorded in EngineHost.Impulses; LoadScene happens at the next frame through the host's builder.
namespace Unity.Cinemachine
{
    using UnityEngine;

    public sealed class CinemachineCamera : Behaviour
    {
        public Transform Follow;
        public Vector3 FollowOffset = new Vector3(0f, 12f, -8f);

        internal override void EngineUpdate()
        {
            if (enabled && Follow != null) transform.position = Follow.position + FollowOffset;
        }
    }

    public sealed class CinemachineImpulseDefinition
    {
        public enum ImpulseShapes { Custom, Recoil, Bump, Explosion, Rumble }
        public enum ImpulseTypes { Uniform, Dissipating, Propagating, Legacy }

        public ImpulseShapes ImpulseShape;
        public ImpulseTypes ImpulseType;
        public float ImpulseDuration = 0.2f;
    }

    public sealed class CinemachineImpulseSource : Behaviour
    {
        public CinemachineImpulseDefinition ImpulseDefinition = new CinemachineImpulseDefinition();

        public void GenerateImpulseWithForce(float force) =>
            EngineHost.Impulses.Add((force, ImpulseDefinition.ImpulseDuration));
    }

    public sealed class CinemachineImpulseListener : Behaviour
    {
        public float Gain = 1f;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;
    }
}
