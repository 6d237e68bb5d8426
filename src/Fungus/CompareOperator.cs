/*
 * Six comparison operators: equality, inequality and the four ordering relations.
 */
namespace Fungus
{
public enum CompareOperator
{
	Equals,
	NotEquals,
	LessThan,
	GreaterThan,
	LessThanOrEquals,
	GreaterThanOrEquals
}
}
