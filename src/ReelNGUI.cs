using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One reel: its tiles, tile 0 hidden above the visible rows, and the virtual reel it scrolls through
/// while it spins. At scroll position p tile k shows virtualReel[p + tiles.Count - 1 - k], so once the
/// reel has stopped tile k shows virtualReel[virtualReel.Length - 1 - k].
/// </summary>
public class ReelNGUI : MonoBehaviour {
	public List<TileNGUI> tiles = new List<TileNGUI>();
	public int[] virtualReel;

	private SymbolNGUI[] symbols;
	private float spinTime;
	private float spinDuration;
	private bool spinning;

	public void Spin(int[] newVirtualReel, SymbolNGUI[] symbolSet, float duration) {
		virtualReel = newVirtualReel;
		symbols = symbolSet;
		spinTime = 0f;
		spinDuration = duration;
		spinning = true;
		ShowPosition(0);
	}

	public void Stop() {
		spinning = false;
		ShowPosition(virtualReel.Length - tiles.Count);
	}

	void Update() {
		if (!spinning) {
			return;
		}
		// The reel scrolls evenly and holds one symbol short of its stop until Stop.
		spinTime += Time.deltaTime;
		int lastPosition = virtualReel.Length - tiles.Count;
		ShowPosition(Mathf.Min(Mathf.FloorToInt(spinTime / spinDuration * lastPosition), lastPosition - 1));
	}

	private void ShowPosition(int position) {
		for (int k = 0; k < tiles.Count; k++) {
			int symbolIndex = virtualReel[position + tiles.Count - 1 - k];
			tiles[k].SetSymbol(symbolIndex, symbols[symbolIndex]);
		}
	}
}
