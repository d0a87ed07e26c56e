// Stand-in for the FMOD Studio API and its Unity integration (FMOD.Studio, FMODUnity); not the real
// FMOD. No sound is made: event instances and buses keep their state for the host to read.
using System;
using System.Collections.Generic;

namespace FMOD
{
    public enum RESULT { OK, ERR_INVALID_HANDLE }
}

namespace FMOD.Studio
{
    public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }
    public enum PLAYBACK_STATE { PLAYING, STOPPED }

    internal sealed class EventState
    {
        public string path;
        public bool playing, released;
        public float volume = 1f;
        public readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
    }

    /// <summary>A handle: copies share one instance. A released handle is invalid and calls on it fail.</summary>
    public struct EventInstance
    {
        internal EventState state;

        /// <summary>Stand-in only: the event path it was created from.</summary>
        public string Path => state?.path;

        public bool isValid() => state != null && !state.released;

        private RESULT Do(Action<EventState> action)
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            action(state);
            return RESULT.OK;
        }

        public RESULT start() => Do(s => s.playing = true);
        /// <summary>
        /// The mode is ignored and playback stops at once, whereas FMOD with ALLOWFADEOUT reports
        /// STOPPING until the fade-out ends.
        /// </summary>
        public RESULT stop(STOP_MODE mode) => Do(s => s.playing = false);
        /// <summary>
        /// Here the handle turns invalid at once, whereas FMOD keeps a released instance playing
        /// until it stops.
        /// </summary>
        public RESULT release() => Do(s => s.released = true);
        public RESULT setVolume(float volume) => Do(s => s.volume = volume);
        public RESULT setParameterByName(string name, float value, bool ignoreseekspeed = false) => Do(s => s.parameters[name] = value);

        public RESULT getVolume(out float volume)
        {
            volume = isValid() ? state.volume : 0f;
            return isValid() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT getParameterByName(string name, out float value)
        {
            // A parameter never set here fails, whereas FMOD returns an event's own parameters at
            // their current or default value.
            value = 0f;
            return isValid() && state.parameters.TryGetValue(name, out value) ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }

        public RESULT getPlaybackState(out PLAYBACK_STATE playback)
        {
            playback = isValid() && state.playing ? PLAYBACK_STATE.PLAYING : PLAYBACK_STATE.STOPPED;
            return isValid() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }
    }

    public struct Bus
    {
        internal float[] volume;

        public bool isValid() => volume != null;

        public RESULT setVolume(float value)
        {
            if (!isValid()) return RESULT.ERR_INVALID_HANDLE;
            volume[0] = value;
            return RESULT.OK;
        }

        public RESULT getVolume(out float value)
        {
            value = isValid() ? volume[0] : 0f;
            return isValid() ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }
    }
}

namespace FMODUnity
{
    using FMOD.Studio;

    [Serializable]
    public struct EventReference
    {
        public string Path;
        public bool IsNull => string.IsNullOrEmpty(Path);
    }

    public class BusNotFoundException : Exception
    {
        public BusNotFoundException(string path) : base("FMOD Studio bus not found: '" + path + "'") { }
    }

    public static class RuntimeManager
    {
        private static Bus _master = new Bus { volume = new[] { 1f } };

        /// <summary>Stand-in only: every instance created, for the host to read.</summary>
        public static readonly List<EventInstance> Instances = new List<EventInstance>();

        public static EventInstance CreateInstance(EventReference eventReference)
        {
            var instance = new EventInstance { state = new EventState { path = eventReference.Path } };
            Instances.Add(instance);
            return instance;
        }

        /// <summary>Only the master bus "bus:/" exists.</summary>
        public static Bus GetBus(string path) => path == "bus:/" ? _master : throw new BusNotFoundException(path);

        internal static void Reset()
        {
            Instances.Clear();
            _master = new Bus { volume = new[] { 1f } };
        }
    }
}
