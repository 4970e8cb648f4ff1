/*
 * Drives the year timer dial. Open and Close record the open state, set the animator's "Open" bool
 * when the animator is ready (OnEnable writes the stored state back), and play a sound after 0.1 s
 * through coroutines run on Game.instance. SetTime draws the dial, and TimeJump animates it
 * between two values.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ClockControl : MonoBehaviour
{
    [SerializeField]
    private Animator _animator;
    [SerializeField]
    private Transform _hand;
    [SerializeField]
    private Text _yearText;
    [SerializeField]
    private Image _fill;
    [SerializeField]
    private Gradient _fillGradient;
    [SerializeField]
    private Transform[] _circleHack;
    private bool _isOpen;
    private Coroutine _crOpen;
    private Coroutine _crClose;
    
    private void Awake()
    {
        _isOpen = false;
    }
    
    private void OnEnable()
    {
        _animator.SetBool("Open", _isOpen);
    }
    
    /// <summary>
    /// Reopening before a pending close sound has played cancels that sound and starts no open
    /// sound; Close mirrors this.
    /// </summary>
    public void Open(bool useSound)
    {
        if (_isOpen) { return; }
        
        if (_animator.isInitialized)
        {
            _animator.SetBool("Open", true);
        }

        _isOpen = true;

        if (_crClose != null)
        {
            Game.instance.StopCoroutine(_crClose);
            _crClose = null;
        }
        else
        {
            _crOpen = Game.instance.StartCoroutine(Open_CR(useSound));
        }
    }
    
    private IEnumerator Open_CR(bool useSound)
    {
        yield return new WaitForSeconds(0.1f);
        
        if (useSound) { Game.instance.PlaySFX("year_timer_open"); }
        
        _crOpen = null;
    }
    
    public void Close(bool useSound)
    {
        if (!_isOpen) { return; }
        
        if (_animator.isInitialized)
        {
            _animator.SetBool("Open", false);
        }
        
        _isOpen = false;
        
        if (_crOpen != null)
        {
            Game.instance.StopCoroutine(_crOpen);
            _crOpen = null;
        }
        else
        {
            _crClose = Game.instance.StartCoroutine(Close_CR(useSound));
        }
    }
    
    private IEnumerator Close_CR(bool useSound)
    {
        yield return new WaitForSeconds(0.1f);
        
        if (useSound) { Game.instance.PlaySFX("year_timer_close"); }
        
        _crClose = null;
    }
    
    /// <summary>
    /// amount runs from 0 to 1: 0.25 gives fill 0.75 and turns the hand 90 degrees, with its colour
    /// taken from the gradient at 0.25.
    /// </summary>
    public void SetTime(float amount)
    {
        _fill.color = _fillGradient.Evaluate(amount);
        
        _fill.fillAmount = 1f - amount;
        _hand.localRotation = Quaternion.Euler(0, 0, 360 * amount);
    }
    
    public void SetYear(int year)
    {
        _yearText.text = "YEAR " + year;
    }
    
    public void TimeJump(float from, float to, float duration)
    {
        Game.instance.PlaySFX("year_timer_decreases");
        _animator.SetTrigger("AfterDiplomacy");
        Game.instance.StartCoroutine(TimeJump_CR(from, to, duration));
    }
    
    /// <summary>
    /// t is elapsed time over duration; on the last frame t may pass 1, and Mathf.Lerp clamps it so
    /// the dial ends at the target value.
    /// </summary>
    private IEnumerator TimeJump_CR(float from, float to, float duration)
    {
        float startTime = Time.time;
        float t = 0f;
        while (t < 1f)
        {
            t = (Time.time - startTime) / duration;
            SetTime(Mathf.Lerp(from, to, t));
            yield return new WaitForEndOfFrame();
        }
    }
}
