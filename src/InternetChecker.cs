/*
 * Declares a component with no members; adding it does nothing.
 */
using UnityEngine;

public class InternetChecker : MonoBehaviour
{
}
