/*
 * Serializable pair of clips for adoption congratulations and new pets.
 */
using System;
using UnityEngine;
[System.Serializable]
public class PhSoundFXList
{
    public AudioClip _CongAdopt;
    public AudioClip _NewPet;

}
