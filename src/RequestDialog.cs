using UnityEngine;

/// <summary>
/// An empty component with no fields or methods.
/// </summary>
public class RequestDialog : MonoBehaviour {

}
