/*
 * Declares a component with no fields or methods of its own.
 */
using LS3ServerLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Actions : MonoBehaviour {
}
