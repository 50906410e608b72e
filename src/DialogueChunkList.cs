/*
 * Serializable struct holding an array of DialogueChunk values in its single field.
 */
using System;
using UnityEngine;

[Serializable]
public struct DialogueChunkList { public DialogueChunk[] Chunks; }
