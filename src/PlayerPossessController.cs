/*
 * Lets the player possess a tagged object it touches and later release it, both toggled by the
 * "Possess" input action. Trigger enter and exit keep track of one candidate. On a press,
 * TryPossess moves playerRoot onto the top of the candidate's collider plus headOffset and parents
 * the candidate under it. If the candidate has a BaseHuman, a coroutine waits for that human's
 * possession animation before the possessed-state calls run. A second press runs UnPossess, which
 * restores the parent cached in ParentableId, calls Death on the human, moves Model back and
 * clears the candidate. While _isPossessing is set, the candidate cannot change.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class PlayerPossessController : MonoBehaviour
{
    [SerializeField] private string possessableTag = "Possessable"; // Tag do filtrowania obiektów do opętania
    [HeaderAttribute("References")]
    [SerializeField] private Transform playerRoot;    // Obiekt, który ma przyjąć transform wybranego obiektu (opcjonalnie, nie teleportuje logicznego kontrolera, tylko jego Geometry)
    [HeaderAttribute("Possess Offset")]
    [SerializeField] private Vector3 headOffset = new Vector3(0f, 1.6f, 0f);// Celownicze offsety do dopasowania głowy
    [SerializeField] private PlayerBase pb;
    private InputAction _PossessInput;
    [HeaderAttribute("Player Visuals")]
    [SerializeField] private Renderer[] hideRenderers;
    [SerializeField] private GameObject Model;

    [HeaderAttribute("Audio")]
    [SerializeField] private AudioSource sfxSource;
    [SerializeField] private AudioClip possessClip;

    private bool _isPossessing = false;
    private Transform _candidate;
    private Collider _candidateCollider;

    /// <summary>
    /// Taken from the candidate at possession; it holds the parent to restore on release, and
    /// without it TryPossess stops.
    /// </summary>
    private ParentableId _candidateParentInfo;

    void Awake()
    {
        if (playerRoot == null)
        {
            playerRoot = transform;
        }
        if (pb == null)
        {
            pb = GetComponentInParent<PlayerBase>();
        }
        // Looked up once among the project-wide actions; if no action is named Possess, no input
        // is ever bound.
        _PossessInput = InputSystem.actions.FindAction("Possess");
    }

    void OnEnable()
    {
        if (_PossessInput != null)
        {
            _PossessInput.Enable();
            _PossessInput.performed += OnPossessInput;
        }
    }

    void OnDisable()
    {
        if (_PossessInput != null)
        {
            _PossessInput.performed -= OnPossessInput;
            _PossessInput.Disable();
        }
    }

    /// <summary>
    /// Only the most recent tagged trigger is kept; entering a second one replaces the first
    /// candidate, but not while possessing, so release puts back the possessed one.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (!_isPossessing && other.CompareTag(possessableTag))
        {
            _candidate = other.transform;
            _candidateCollider = other;
            Debug.Log("Player");
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // Leaving a non-candidate collider does nothing, so the current candidate survives
        // overlaps with other triggers; the possessed one is kept until release.
        if (!_isPossessing && _candidate != null && other.transform == _candidate)
        {
            _candidate = null;
            _candidateCollider = null;
        }
    }

    private void OnPossessInput(InputAction.CallbackContext ctx)
    {
        if (!_isPossessing)
        {
            TryPossess();
        }
        else
        {
            UnPossess();
        }
    }

    private void TryPossess()
    {
        if (_candidate == null)
            return;

        // Without ParentableId the press does nothing and possession state is left unchanged.
        _candidateParentInfo = _candidate.GetComponent<ParentableId>();
        if (_candidateParentInfo == null)
        {
            return;
        }

        // Caches the current parent before SetParent below replaces it, so UnPossess can restore
        // it.
        _candidateParentInfo.CacheParent();

        Vector3 spawnPos = _candidate.position;

        if (_candidateCollider != null)
        {
            // środek + połowa wysokości (stojimy na starej głowie)
            spawnPos = _candidateCollider.bounds.center + Vector3.up * _candidateCollider.bounds.extents.y;
        }

        // Offset
        spawnPos += headOffset;

        // Example: a collider centered at (0,1,0) with extents.y of 1 gives (0,2,0), and the
        // default offset makes it (0,3.6,0). The rotation is copied from the candidate.
        playerRoot.SetPositionAndRotation(spawnPos, _candidate.rotation);

        // worldPositionStays true keeps the candidate where it is while it now follows playerRoot.
        _candidate.SetParent(playerRoot, true);

        _isPossessing = true;

        // Play possess sound
        if (sfxSource != null && possessClip != null)
            sfxSource.PlayOneShot(possessClip);

        // Possessables without a BaseHuman stay parented and possessed but skip the animation
        // coroutine.
        BaseHuman bh = _candidateCollider.GetComponent<BaseHuman>();
        if (bh == null)
        {
            return;
        }
        StartCoroutine(Possess(bh));
    }

    IEnumerator Possess(BaseHuman bh)
    {
        Model.transform.position = bh.GetHeadPos.position;
        bh.OnPossesion(this);
        // WaitUntil checks every frame; if the flag never turns true, the calls below never run.
        yield return new WaitUntil(() => bh.FinishPossessAnimation);
        pb.SetState(PlayerState.Possesed);
        pb.GetHumanComponents(bh.OwnWeapon, bh.GetAni());
        pb.OnPossesion();

        // Possession music
        if (FMODManager.Instance != null)
            WorldStateAI.instance?.SetPossesionMusic();
    }

    public void UnPossess()
    {
        if (!_isPossessing) return;

        if (_candidateParentInfo != null)
        {
            _candidate.SetParent(_candidateParentInfo.parent, true);
        }

        GameObject HumanObject = _candidateParentInfo.gameObject;

        // With the candidate cleared, the player must leave a trigger and enter one again before
        // the next possession.
        _isPossessing = false;
        _candidate = null;
        _candidateCollider = null;

        _candidateParentInfo = null;

        // A possessed object without BaseHuman has no death to play.
        BaseHuman bh = HumanObject.GetComponent<BaseHuman>();
        if (bh != null)
            bh.Death();

        // Model snaps back to this object's position; playerRoot itself is not moved back.
        Model.transform.position = this.transform.position;

        pb.SetState(PlayerState.Normal);

        pb.GetHumanComponents(null, null);

        if (FMODManager.Instance != null)
            WorldStateAI.instance?.SetPossesionMusicOff();
    }

    private void SetPlayerVisuals(bool visible)
    {
        if (hideRenderers == null) return;
        for (int i = 0; i < hideRenderers.Length; i++)
        {
            if (hideRenderers[i] != null)
                hideRenderers[i].enabled = visible;
        }
    }
}
