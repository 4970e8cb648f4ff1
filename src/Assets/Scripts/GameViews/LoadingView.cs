using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Display a loading screen - used on start up
/// </summary>
public class LoadingView : BaseView
{
}
