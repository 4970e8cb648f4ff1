/*
 * Makes a building image pulse back and forth between white and the pulse colour while the
 * building is available, and sets it back to white and stops pulsing when it becomes unavailable.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class BuildingFlashControl : MonoBehaviour
{
    [SerializeField]
    private BuildingControl _buildingControl;
    [SerializeField]
    private Image _buildingImage;
    [SerializeField]
    private Color _pulseColor;
    [SerializeField]
    private float _pulseRate = 0.5f;
    
    private void Awake()
    {
        _buildingControl.onAvailableChange += HandleOnAvailableChange;
    }
    
    private void HandleOnAvailableChange(bool value)
    {
        if (value)
        {
            StartCoroutine(FadeColor(Color.white, _pulseColor));
        }
        else
        {
            _buildingImage.color = Color.white;
            StopAllCoroutines();
        }
    }
    
    /// <summary>
    /// t advances by deltaTime divided by the pulse rate, so a rate of 0.5 gives 0.5 s per leg.
    /// Each leg starts the reverse leg, which repeats until StopAllCoroutines.
    /// </summary>
    private IEnumerator FadeColor(Color fromColor, Color toColor)
    {
        float interval = 1f / _pulseRate;
        float t = 0f;
        
        while (t < 1f)
        {
            _buildingImage.color = Color.Lerp(fromColor, toColor, t);
            yield return null;
            t += interval * Time.deltaTime;
        }
        
        StartCoroutine(FadeColor(toColor, fromColor));
    }
}
