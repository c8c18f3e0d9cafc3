/*
 * Serializable description of one movie entry shown by UiMoviePlayer.
 */
using System;
using UnityEngine;

[System.Serializable]
public class UiMovieData{
	public string _MovieDisplayName="";
	public string _Name="";
	public Texture2D _Icon=null;
	public int     _Level=0;
}
