/// <summary>
/// Food course categories, with None at 0 as the value of an unset field.
/// </summary>
public enum FoodCategories
{
	None,
	Soup,
	MainDish,
	Dessert,
	Beverage
}
