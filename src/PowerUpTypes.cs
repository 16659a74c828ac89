public enum PowerUpTypes
{
	Boost,
	Magnet,
	Shield,
	Coins,
	Pearl
}
