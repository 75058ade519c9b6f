/*
 * Kinds of JSON token: structure markers, property names, scalar types and null, with None first
 * as zero.
 */
using System;

public enum JsonToken
{
	None,
	ObjectStart,
	PropertyName,
	ObjectEnd,
	ArrayStart,
	ArrayEnd,
	Int,
	Long,
	Double,
	String,
	Boolean,
	Null
}
