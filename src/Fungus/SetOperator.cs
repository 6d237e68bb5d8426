/*
 * Set operations: Assign, Negate and the four arithmetic operators.
 */
namespace Fungus
{
public enum SetOperator
{
	Assign,
	Negate,
	Add,
	Subtract,
	Multiply,
	Divide
}
}
