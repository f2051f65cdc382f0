// Stand-in for the Unibill billing plugin: reads the inventory and answers every purchase as unpaid; only a test may complete one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Unibill
{
	public enum UnibillState { SUCCESS, SUCCESS_WITH_ERRORS, CRITICAL_ERROR }

	public class PurchasableItem
	{
		public string Id { get; }
		public string name { get; }
		public PurchasableItem(string id, string name) { Id = id; this.name = name; }
	}

	public class PurchaseEvent
	{
		public PurchasableItem PurchasedItem { get; }
		public string Receipt { get; }
		public PurchaseEvent(PurchasableItem purchasedItem, string receipt) { PurchasedItem = purchasedItem; Receipt = receipt; }
	}

	public static class Unibiller
	{
		static readonly List<PurchasableItem> items = new List<PurchasableItem>();
		static readonly Dictionary<string, int> counts = new Dictionary<string, int>();

		public static event Action<UnibillState> onBillerReady;
		public static event Action<bool> onTransactionsRestored;
		public static event Action<PurchasableItem> onPurchaseCancelled, onPurchaseFailed, onPurchaseDeferred;
		public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
		public static event Action<PurchasableItem, int> onDownloadProgressedEvent;
		public static event Action<PurchasableItem, string> onDownloadFailedEvent, onDownloadCompletedEventString;

		public static PurchasableItem[] AllPurchasableItems => items.ToArray();

		public static void Initialise(List<PurchasableItem> runtimeItems)
		{
			items.Clear();
			var inventory = Resources.Load("unibillInventory.json") as TextAsset;
			if (inventory != null)
				foreach (var e in JsonDocument.Parse(inventory.text).RootElement.GetProperty("items").EnumerateArray())
					items.Add(new PurchasableItem(e.GetProperty("id").GetString(), e.TryGetProperty("name", out var n) ? n.GetString() : ""));
			if (runtimeItems != null)
				items.AddRange(runtimeItems);
			onBillerReady?.Invoke(inventory != null ? UnibillState.SUCCESS : UnibillState.CRITICAL_ERROR);
		}

		public static int GetPurchaseCount(PurchasableItem item) => counts.TryGetValue(item.Id, out var c) ? c : 0;

		static PurchasableItem Item(string id)
		{
			var item = items.FirstOrDefault(i => i.Id == id);
			if (item == null)
				Debug.LogError("Unknown purchasable item: " + id);
			return item;
		}

		public static void initiatePurchase(string id, string payload)
		{
			var item = Item(id);
			// Raises onPurchaseFailed before initiatePurchase returns, while the plugin hands the
			// purchase to the store and reports the result later. An unknown id only logs an
			// error.
			if (item != null)
				onPurchaseFailed?.Invoke(item);
		}

		/// For tests only: the purchase of id goes through.
		public static void CompleteTestPurchase(string id)
		{
			var item = Item(id);
			if (item == null)
				return;
			counts[id] = GetPurchaseCount(item) + 1;
			onPurchaseCompleteEvent?.Invoke(new PurchaseEvent(item, "test receipt " + id));
		}

		internal static void Reset()
		{
			items.Clear();
			counts.Clear();
			onBillerReady = null;
			onTransactionsRestored = null;
			onPurchaseCancelled = onPurchaseFailed = onPurchaseDeferred = null;
			onPurchaseCompleteEvent = null;
			onDownloadProgressedEvent = null;
			onDownloadFailedEvent = onDownloadCompletedEventString = null;
		}
	}
}

namespace Unibill.Impl
{
	public static class Util
	{
		public static string ReadAllText(string path) => File.ReadAllText(path);
	}
}
