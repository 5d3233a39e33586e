/*
 * JSON helper enums: the float width used for numbers and the kind of a JSON value.
 */
using System;

namespace YMMJSONUtils
{
	public enum FloatSize
	{
		Double,
		Single
	}

	public enum JObjectKind
	{
		Object,
		Array,
		String,
		Number,
		Boolean,
		Null
	}
}
