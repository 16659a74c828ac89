/*
 * Holds the product identifier strings. The store code uses these same strings as the SKUs it
 * queries and buys, and as the switch cases that decide what a purchase grants.
 */
using UnityEngine;

public class Products
{
	public const string coin_doubler = "coin_doubler";
	public const string coins_small = "coins_small";
	public const string coins_medium = "coins_medium";
	public const string coins_big = "coins_big";
	public const string coins_huge = "coins_huge";
	public const string pearls_small = "pearls_small";
	public const string pearls_medium = "pearls_medium";
	public const string pearls_big = "pearls_big";
	public const string pearls_huge = "pearls_huge";
	
	public Products()
	{
		
	}
}
