/*
 * Counts the coins still live in one group. AddCoin increments the count, and CollectCoin
 * decrements it and sets the cleared flag when the count reaches zero on a group that is not
 * obsolete. Each instance takes a sequential id from a static counter, and the sprite is hidden at
 * zero scale and alpha.
 */
using UnityEngine;


public class CoinGroup : Actor
{
	
	public static int idCounter = 0;
	
	public int id;
	
	int _coinCount = 0;
	bool _cleared = false;
	
	public CoinGroup() : base ("Dust",ActorTypes.CoinGroup)
	{
		scale = 0;
		alpha = 0;
		id = idCounter++;
		Reset();
	}
	
	public void Reset()
	{
		_coinCount = 0;
		_obsolete = false;
		_cleared = false;
		
		base.Reset();
	}
	
	public void AddCoin()
	{
		_coinCount++;
	}
	
	public void CollectCoin()
	{
		_coinCount--;
		if(!_obsolete && !_cleared && _coinCount <= 0)
		{
			_cleared = true;
		}
	}
	
	public int coinCount
	{
		get {return _coinCount;}
		set{_coinCount = value;}
	}
}
