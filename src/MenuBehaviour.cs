/*
 * Base class for menus. It provides empty virtual hooks, and MenuController calls OnOpen and
 * OnClose on them.
 */
using UnityEngine;

public class MenuBehaviour : MonoBehaviour
{
    public virtual void OnOpen() { }
    public virtual void OnClose() { }
    public virtual void OnReopen() { }
}
