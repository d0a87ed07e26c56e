/*
 * Drives a world-space detection bar. FillBar maps a 0–100 detection value to the image's fill and
 * picks one of four colour bands. ChangeUIColor then blends the colour toward that band over
 * _Duration seconds. Only one blend runs at a time, tracked by _ChangeColor, so calls made during
 * a blend only update the fill. Update turns the bar each frame so it faces away from the camera.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AI_Ui : MonoBehaviour
{
    [SerializeField]private Camera _Cam;
    [SerializeField]private Canvas cnv;

    [SerializeField]private Image _Fillbar;

    [SerializeField]private Color[] _Colors;
    private Color _CurrentColor;

    [SerializeField]private float _Duration;

    private Coroutine _ChangeColor;

    private void Awake()
    {
        if(_Cam == null)
        {
            _Cam = FindAnyObjectByType<Camera>();
        }
    }

    private void Start()
    {
        // _Colors needs at least four entries, since FillBar reads indexes 0 to 3; blending starts
        // from entry 0.
        _CurrentColor = _Colors[0];
    }

    private void Update()
    {
        transform.rotation = Quaternion.LookRotation(transform.position - _Cam.transform.position);
    }
    /// <summary>
    /// Incrementa o decremente el fillamount de la barra de detección tanto como modifica su color.
    /// </summary>
    public void FillBar(float Value)
    {
        // Example: a value of 40 gives a fill of 0.4 and falls in the 25–50 band, so colour 1 is
        // chosen.
        _Fillbar.fillAmount = Value / 100;
        if (Value <= 25 && _Fillbar.color != _Colors[0])
        {
            if (_ChangeColor == null)
            {
                _ChangeColor = StartCoroutine(ChangeUIColor(0));
            }
        }
        else if (Value > 25 && Value <= 50 && _Fillbar.color != _Colors[1])
        {
            if (_ChangeColor == null)
            {
                _ChangeColor = StartCoroutine(ChangeUIColor(1));
            }
        }
        else if (Value > 50 && Value <= 75 && _Fillbar.color != _Colors[2])
        {
            if (_ChangeColor == null)
            {
                _ChangeColor = StartCoroutine(ChangeUIColor(2));
            }
        }
        else if (Value > 75 && _Fillbar.color != _Colors[3])
        {
            if (_ChangeColor == null)
            {
                _ChangeColor = StartCoroutine(ChangeUIColor(3));
            }
        }
    }

    /// <summary>
    /// Cambia el color de la barra de detección segun la detección del jugador.
    /// </summary>
    private IEnumerator ChangeUIColor(int array)
    {
        float tick = 0;
        while (_Fillbar.color != _Colors[array])
        {
            _Fillbar.color = Color.Lerp(_CurrentColor, _Colors[array], tick);
            // tick reaches 1 after about _Duration seconds; Lerp clamps past that, so the colour
            // lands exactly on the target and the loop ends.
            tick += Time.deltaTime / _Duration;
            yield return null;
        }
        if (_Fillbar.color == _Colors[array])
        {
            _CurrentColor = _Colors[array];
            _ChangeColor = null;
        }
    }
}
