using UnityEngine;
using HockeyModules.DataModel;

/// <summary>
/// Has no behaviour yet; it only serves as a component on the net object.
/// </summary>
public class NetView : MonoBehaviour
{
    // Use this for initialization
    void Start ()
	{
	    
	}
	
    // Update is called once per frame
    void Update () {
		
	}
}
