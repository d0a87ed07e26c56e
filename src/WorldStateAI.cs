/*
 * Keeps one scene-wide registry of living HumanFSM objects and drives the music from game events.
 * Music moves through MusicState values with guards: Ambient to Tense and back, Possesed unless
 * already in Chaos, and Chaos when a human triggers it, which also alerts every other registered
 * human. Removing the last human sets Gone and turns gameplay sounds off. Each transition sends a
 * numeric gameplay state (0 to 3) to FMODManager.Instance and toggles gameplay sounds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WorldStateAI : MonoBehaviour
{
    public static WorldStateAI instance;

    [SerializeField] List<HumanFSM> LivingHumans = new List<HumanFSM>();


    [SerializeField] GameObject Player;
    private MusicState _CurrentMusicState = MusicState.Ambient;

    /// <summary>
    /// A later copy destroys only this component, so the first instance stays registered.
    /// </summary>
    void Awake()
    {
        if(instance == null)
        {
            instance = this;
        }
        else Destroy(this);
    }
    void Update()
    {
        
    }

    void Start()
    {
    }

    public void SetInChaos(HumanFSM humanThatActivated)
    {
        // Chaos is entered once; later calls do nothing, so humans are not alerted again.
        if (_CurrentMusicState == MusicState.Chaos) return;
        foreach (HumanFSM human in LivingHumans)
        {
            if (human == humanThatActivated) continue;
            human.SetState(EnumStatesFSM.HumanStates.Alert);
        }
        FMODManager.Instance.EnableGameplaySounds(true);
        _CurrentMusicState = MusicState.Chaos;
        FMODManager.Instance.SetGameplayState(3f);
    }

    public GameObject GetPlayer()
    {
        return Player;
    }

    public void AddLivings(HumanFSM human)
    {
        LivingHumans.Add(human);
    }

    public void RemoveLivingBeing(HumanFSM human)
    {
        if (LivingHumans.Contains(human))
        {
            LivingHumans.Remove(human);
        }

        // This check runs even when the human was not in the list, so removing from an empty list
        // sends the Gone settings again.
        if (!LivingHumans.Any())
        {
            _CurrentMusicState = MusicState.Gone;
            FMODManager.Instance.SetGameplayState(0f);
            FMODManager.Instance.EnableGameplaySounds(false);
        }
    }

    IEnumerator WaitForAction(float timer)
    {
        yield return new WaitForSeconds(timer);
        FMODManager.Instance.SetGameplayState(1f);
    }

    public void TenseMusic()       
    {
        if (_CurrentMusicState != MusicState.Ambient) return;
        _CurrentMusicState = MusicState.Tense;
        FMODManager.Instance.SetGameplayState(1f);
        FMODManager.Instance.EnableGameplaySounds(true);
    }

    public void AmbientMusicAfterTense()
    {
        if (_CurrentMusicState != MusicState.Tense) return;

        _CurrentMusicState = MusicState.Ambient;
        FMODManager.Instance.SetGameplayState(0f);
        FMODManager.Instance.EnableGameplaySounds(false);
    }

    public void SetPossesionMusic()
    {
        // Chaos wins over possession, so possession can never replace it.
        if (_CurrentMusicState == MusicState.Chaos) return;

        _CurrentMusicState = MusicState.Possesed;
        FMODManager.Instance.EnableGameplaySounds(true);
        FMODManager.Instance.SetGameplayState(2f);
    }

    public void SetPossesionMusicOff()
    {
        if (_CurrentMusicState != MusicState.Possesed) return;
        StartCoroutine(FadeSong());
    }

    IEnumerator FadeSong()
    {
        // After three seconds, sounds go off only if the state is still Possesed; the state itself
        // stays Possesed.
        yield return new WaitForSeconds(3);
        if(_CurrentMusicState == MusicState.Possesed)
            FMODManager.Instance.EnableGameplaySounds(false);
    }
}

public enum MusicState
{
    Ambient,
    Tense,
    Possesed,
    Chaos,
    Death,
    Gone
}
