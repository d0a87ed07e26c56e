using System;
using UnityEngine;

/// <summary>
/// Vision check for a guard: distance rings, an obstacle raycast and a cone angle together drive a
/// 0–100 detection value.
/// </summary>
public class AILook : MonoBehaviour
{
    //Aqui se calcula el angulo de visión y las capas de layer

    [Header("Field Of View")]
    [Range(0,360)]
    [SerializeField] private float _AngleFov;
    /// <summary>
    /// Expected ordered from smallest to largest with at least three entries; index 2 is the outer
    /// sight limit and index 0 the closest ring.
    /// </summary>
    [SerializeField] private float[] _CheckRadius;
    /// <summary>
    /// Per-ring fill rates, indexed like _CheckRadius; closer rings are meant to fill faster.
    /// </summary>
    [SerializeField] private float[] _DetectionSpeed;
    [SerializeField] private float[] _DetectionDecreseSpeed;
    public LayerMask ObstacleLayer;
    public GameObject Placeholder;

    [Range(0,100)]
    [SerializeField]private float DetectionRange;
    public AI_Ui TestUI;

    [SerializeField]private bool _IsDetectingPlayer;
    [SerializeField]private Vector3 _LastSeenPlayerPos;

    [SerializeField]private bool SeeGizmo = true;

    private void Awake()
    {
        if(TestUI == null)
        {
            TestUI = GetComponentInChildren<AI_Ui>();
        }
    }
    /// <summary>
    /// Si el jugador entra dentro de la zona de vision, utilizara rayos para ver si entre la IA y el jugador no hay ningun obstaculo.
    /// De lo contrario, no detectara al jugador.
    /// </summary>
    public void SeeTargetFOV()
    {
        
        // Runs every frame from the states that call it, so this logs each frame.
        Debug.Log("Here 22");
        //Comprueba si el jugador esta dentro del rango de algun circulo de vision.
        if (Vector3.Distance(transform.position, Placeholder.transform.position) <= _CheckRadius[2])
        {
            //Variable que calcula el rayo.
            Vector3 Targetdir = Placeholder.transform.position - transform.position;

            //Comprueba que el rayo no esta tocando ningun layerMask.
            if (!Physics.Raycast(transform.position, Targetdir, Targetdir.magnitude, ObstacleLayer))
            {
               
                //Comprueba que la vision de la IA es en un angulo de visión.
                if (Vector3.Angle(transform.forward, Targetdir) <= _AngleFov / 2)
                {
                    
                    _IsDetectingPlayer = true;
                    // Updated only while seen, so GetTargetPos falls back to this stored point
                    // once sight is lost.
                    _LastSeenPlayerPos = Placeholder.transform.position;
                    MultipleRadius();

                }
                else
                {
                   
                    _IsDetectingPlayer = false;
                }
            }
            else
            {
                
                _IsDetectingPlayer = false;
            }
        }
        else
        {
           
            _IsDetectingPlayer = false;
        }
    }

    /// <summary>
    /// Segun en el radio de vision que se encuentre del jugador, se le incrementara una cantidad a la barra de detección. A mas cerca
    /// en el radio, mas rápido crece la barra.
    /// </summary>
    private void MultipleRadius()
    {
        

        // Tested innermost first, so the highest-priority matching ring decides the rate each
        // frame.
        if(Vector3.Distance(transform.position, Placeholder.transform.position) <= _CheckRadius[0])
        {
            DetectionRange += _DetectionSpeed[0] * Time.deltaTime;
        }else if(Vector3.Distance(transform.position, Placeholder.transform.position) <= _CheckRadius[1])
        {
            DetectionRange += _DetectionSpeed[1] * Time.deltaTime;
        }else if(Vector3.Distance(transform.position, Placeholder.transform.position) <= _CheckRadius[2])
        {
            DetectionRange += _DetectionSpeed[2] * Time.deltaTime;
        }

        // Only filling clamps; ReduceDetection lowers the value without a clamp, so it can go
        // below 0.
        DetectionRange =  Mathf.Clamp(DetectionRange, 0, 100);

        TestUI.FillBar(DetectionRange);
    }

    /// <summary>
    /// Si la IA no detecta al jugador, la barra de detección baja. Dependiendo su posición de patrulla su velocidad cambiara.
    /// </summary>
    public void ReduceDetection(int ArrayNumber)
    {
        DetectionRange -= _DetectionDecreseSpeed[ArrayNumber] * Time.deltaTime;
        TestUI.FillBar(DetectionRange);
    }

    public float GetDetectionRange()
    {
        return DetectionRange;
    }

    public bool IsLookingAtPlayer()
    {
        return _IsDetectingPlayer;
    }

    public Vector3 GetTargetPos()
    {
        // Gives the live position while seen, otherwise the last seen point, which stays zero
        // until the first sighting.
        if (_IsDetectingPlayer)
        {
            return Placeholder.transform.position;
        }
        else
        {
            return _LastSeenPlayerPos;
        }
    }

    private void OnDrawGizmos()
    {
        if (!SeeGizmo)
        {
            return;
        }
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, _CheckRadius[0]);
        Gizmos.color = Color.white;
        Gizmos.DrawWireSphere(transform.position, _CheckRadius[1]);
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(transform.position, _CheckRadius[2]);
        Gizmos.color = Color.white;
        // Draws the cone edges using yaw only, matching the flat cone test at the guard's height.
        Vector3 FovLine1 = GetVectorFromAngle(_AngleFov / 2 + transform.eulerAngles.y);
        Vector3 FovLine2 = GetVectorFromAngle(-_AngleFov / 2 + transform.eulerAngles.y);
        Gizmos.DrawLine(transform.position, transform.position + FovLine1 * _CheckRadius[2]);
        Gizmos.DrawLine(transform.position, transform.position + FovLine2 * _CheckRadius[2]);
    }
    private Vector3 GetVectorFromAngle(float angle)
    {
        // Sin for x and cos for z give a unit vector in the XZ plane: 0° points +Z and 90° points
        // +X.
        return new Vector3(Mathf.Sin(angle * Mathf.Deg2Rad), 0, Mathf.Cos(angle * Mathf.Deg2Rad));
    }
}
