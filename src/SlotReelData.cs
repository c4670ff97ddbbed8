using System;

/// <summary>
/// A reel of a serialized SlotLayout; no code reads its content.
/// </summary>
[Serializable]
public class SlotReelData {
}
