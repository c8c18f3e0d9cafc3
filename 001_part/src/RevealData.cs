/*
 * Serializable record holding one integer Index behind a plain property.
 */
using UnityEngine;
using System;

[System.Serializable]
public class RevealData
{
	private int indexField;

	public int Index {
		get {
			return this.indexField;
		}
		set {
			this.indexField = value;
		}
	}
}
