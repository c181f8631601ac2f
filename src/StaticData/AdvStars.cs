namespace StaticData
{
	// Ordered: the code compares and increments values. Star1..Star3 name the same tiers as First..Third.
	public enum AdvStars
	{
		None,
		First,
		Second,
		Third,
		Fourth,
		Star1 = First,
		Star2 = Second,
		Star3 = Third
	}
}
