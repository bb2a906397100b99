/*
 * A component whose only method, the public Activate, has an empty body, so calling it changes
 * nothing.
 */
using UnityEngine;

public class SetCharWorldState : MonoBehaviour
{
    
    public void Activate()
    {
      
    }

}
