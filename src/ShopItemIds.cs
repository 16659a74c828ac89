/*
 * Holds the shop item ids as string constants, one per item kind, each with the same text as its
 * field name.
 */
using UnityEngine;

public class ShopItemIds
{
	public const string magnet = "magnet";
	public const string boost = "boost";
	public const string shield = "shield";
	public const string coin_bonus = "coin_bonus";
	public const string shark = "shark";
	public const string coins = "coins";
	public const string head_start = "head_start";
	public const string escape = "escape";
	public const string spawn_rate = "spawn_rate";
}
