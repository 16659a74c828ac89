/*
 * Plain data holder for one store item. Every field is a string, the price included. The empty
 * constructor lets store callbacks fill the fields one at a time.
 */
using UnityEngine;

public class Product
{
	public string productId;
	public string title;
	public string description;
	public string price;
	public string currencySymbol;
	public string formattedPrice;
	public string currencyCode;
	
	public Product()
	{	}

	 public Product( string productId, string title, string description, string price, string currencySymbol, string formattedPrice, string currencyCode)
	{
		this.productId			= productId;
		this.title				= title;
		this.description		= description;
		this.price				= price;
		this.currencySymbol		= currencySymbol;
		this.formattedPrice		= formattedPrice;
		this.currencyCode		= currencyCode;
	}
}
