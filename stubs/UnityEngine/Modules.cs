// Stand-in for UnityEngine.AI, UnityEngine.Audio and UnityEngine.Video; not the real engine. There is
// no nav mesh, sound or picture: the agent walks straight, the mixer keeps values, the video only times.
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        private Vector3 _destination;
        private bool _hasDestination;
        public float speed = 3.5f;
        public bool isStopped;
        public bool updateRotation = true;

        public Vector3 destination
        {
            get => _destination;
            set { _destination = value; _hasDestination = true; }
        }

        // Walks straight toward the destination and, with updateRotation, faces where it walks.
        private void Update()
        {
            if (isStopped || !_hasDestination) return;
            Vector3 to = _destination - transform.position;
            float step = speed * Time.deltaTime;
            if (to.magnitude <= step) { transform.position = _destination; return; }
            transform.position += to.normalized * step;
            if (updateRotation) transform.rotation = Quaternion.LookRotation(new Vector3(to.x, 0, to.z));
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> _values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            _values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => _values.TryGetValue(name, out value);
    }
}

namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        public double length;
    }

    /// <summary>Prepared a frame after Prepare; plays for its clip's length in real time, then stops.</summary>
    public class VideoPlayer : Behaviour
    {
        private bool _preparing;
        private double _time;
        public VideoClip clip;
        public RenderTexture targetTexture;
        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }

        public void Prepare() => _preparing = true;
        public void Play() => isPlaying = true;

        public void Stop()
        {
            isPlaying = false;
            _time = 0;
        }

        private void Update()
        {
            if (_preparing) { isPrepared = true; _preparing = false; }
            if (!isPlaying) return;
            _time += Time.unscaledDeltaTime;
            if (clip == null || _time >= clip.length) Stop();
        }
    }
}
