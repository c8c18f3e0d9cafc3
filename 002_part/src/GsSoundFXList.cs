/*
 * Serializable set of grocery-store clips; _Number holds spoken counts, indexed by count minus
 * one.
 */
using UnityEngine;
using System;

[Serializable]
public class GsSoundFXList
{
  public AudioClip _Place;
  public AudioClip _Wrong;
  public AudioClip _Oopse;
  public AudioClip _Done;
  public AudioClip _GreatJob;
  public AudioClip _GreatJobStar;
  public AudioClip _CanStay;
  public AudioClip _NoMore;
  public AudioClip[] _Number;
}
