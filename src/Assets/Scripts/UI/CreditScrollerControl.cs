/*
 * Auto-scrolls the credits upward, jumping back to the top once they pass the bottom. A pointer
 * press or drag stops the crawl and keeps the scroll position within 0 to 1.14, and releasing or
 * ending the drag restarts it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CreditScrollerControl : MonoBehaviour, IPointerDownHandler, IEventSystemHandler, IPointerUpHandler, IEndDragHandler, IBeginDragHandler
{
    [SerializeField]
    private Transform _content;
    [SerializeField]
    private ScrollRect _scrollRect;
    [SerializeField]
    private float _speed = 1;
    private bool _crawling = true;
    
    private void OnEnable()
    {
        // Every enable starts the credits at the same position, 1.14.
        _scrollRect.verticalNormalizedPosition = 1.14f;
    }
    
    private void Update()
    {
        if (_crawling)
        {
            // Moves the content up by speed times deltaTime each frame; once the scroll position
            // falls below 0.18 it wraps back to 1.14.
            _content.Translate(Vector3.up * Time.deltaTime * _speed);
            if (_scrollRect.verticalNormalizedPosition < 0.18f)
            {
                _scrollRect.verticalNormalizedPosition = 1.14f;
            }
        }
        else
        {
            // While the user holds or drags, the position is kept between 0 and 1.14.
            if (_scrollRect.verticalNormalizedPosition > 1.14f)
            {
                _scrollRect.verticalNormalizedPosition = 1.14f;
            }
            else if (_scrollRect.verticalNormalizedPosition < 0f)
            {
                _scrollRect.verticalNormalizedPosition = 0f;
            }
        }
    }
    
    public void OnBeginDrag(PointerEventData data)
    {
        _crawling = false;
    }
    
    public void OnEndDrag(PointerEventData data)
    {
        _crawling = true;
    }
    
    public void OnPointerDown(PointerEventData data)
    {
        _crawling = false;
    }
    
    public void OnPointerUp(PointerEventData data)
    {
        _crawling = true;
    }
}
