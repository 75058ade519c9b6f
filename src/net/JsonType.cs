/*
 * Kinds of JSON value: None is zero, then the two containers, then the scalar types.
 */
using System;

public enum JsonType
{
	None,
	Object,
	Array,
	String,
	Int,
	Long,
	Double,
	Boolean
}
