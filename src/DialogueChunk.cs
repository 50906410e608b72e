/*
 * Pairs a set of dialogue lines with their language as one serializable value.
 */
using System;
using UnityEngine;

[Serializable]
public struct DialogueChunk
{
    public string[] Lines;
    public Languages Language;

    public DialogueChunk(string[] lines, Languages language)
    {
        Lines = lines;
        Language = language;
    }
}
