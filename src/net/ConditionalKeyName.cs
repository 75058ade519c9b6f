/// <summary>
/// Internal set of five states: in an array, in an object, not a property, property, or value.
/// </summary>
internal enum Condition
{
	InArray,
	InObject,
	NotAProperty,
	Property,
	Value
}
