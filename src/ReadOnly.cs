/*
 * An empty PropertyAttribute subclass with no members, usable as a field marker.
 */
using UnityEngine;
using UnityEngine.Analytics;

public class ReadOnly : PropertyAttribute
{ }
