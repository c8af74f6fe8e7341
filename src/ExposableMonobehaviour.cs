/*
 * Declares a marker attribute for properties and an empty MonoBehaviour base class.
 */
using UnityEngine;
using System;

[AttributeUsage(AttributeTargets.Property, AllowMultiple=false)]
public class ExposePropertyAttribute : System.Attribute {
	
}

public class ExposableMonobehaviour : MonoBehaviour {
}
