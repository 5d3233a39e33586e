/*
 * Keeps an int as value * mult + offset with a random offset and multiplier drawn on each
 * assignment, and divides the encoding back out on every read. Constructors, operators and
 * implicit conversions all go through Val, so each result gets a fresh encoding. ToString and
 * TryParse carry the three raw fields for saving. Equality and hashing compare decoded values, so
 * two encodings of one number are equal.
 */
using UnityEngine;

/// <summary>
/// Keeps an int only in encoded form, value * mult + offset, with mult between ±1 and ±99.
/// </summary>
[System.Serializable]
public struct SafeInt
{
	[SerializeField,HideInInspector] private int value;
	[SerializeField,HideInInspector] private int offset;
	[SerializeField,HideInInspector] private int mult;
	
	
	public SafeInt(int val) {
		// All fields must be assigned before the struct can call its own Val setter.
		value = offset = 0;
		mult = 1;
		this.Val = val;
	}
	
	/// <summary>
	/// Takes already-encoded fields as they are, with no re-encoding; TryParse uses it to restore
	/// saved values.
	/// </summary>
	public SafeInt(int value, int offset, int mult){
		this.value = value;
		this.offset = offset;
		this.mult = mult;
	}

	public int Val {
		get {
			// A default struct decodes as 0 instead of dividing by zero.
			if(mult == 0) mult = 1;
			// The division is exact because value - offset is a multiple of mult. Example: 7 with
			// offset 12 and mult -3 is stored as -9, and (-9 - 12) / -3 gives 7.
			return (value - offset) / mult;
		}
		set {
			offset = Random.Range(-1000,1000);
			bool negate = Random.value > 0.5f;
			long mag = System.Math.Abs((long)value);
			// Example: for 30,000,000 the limit is (2147483647 - 1000) / 30000000 = 71, below the
			// cap of 99.
			int maxMult = mag == 0 ? 99 : (int)System.Math.Min(99L, (int.MaxValue - 1000L) / mag);
			// Only a magnitude above int.MaxValue - 1000, such as int.MinValue, gets here; mult 1
			// and offset 0 then store the value unchanged.
			if(maxMult < 1) { maxMult = 1; negate = true; offset = 0; }
			mult = 0;
			// Random.Range with ints excludes its upper bound, hence the + 1 that makes maxMult
			// reachable.
			while(mult == 0)
				mult = Random.Range(1,maxMult + 1) * (negate ? 1 : -1);
			// mult is limited so that value * mult + offset stays within int range and
			// the value decodes back.
			this.value = value * mult + offset;
		}
	}
	
	public override string ToString()
	{
		return string.Format("{0}:{1}:{2}",value,offset,mult);
	}
	
	/// <summary>
	/// Reads what ToString writes ("value:offset:mult"), or a plain number.
	/// </summary>
	public static bool TryParse(string s, out SafeInt result)
	{
		result = new SafeInt(0);
		// On failure result still holds a new SafeInt of 0.
		if (string.IsNullOrEmpty(s)) return false;
		string[] parts = s.Split(':');
		int v, o, m;
		if (parts.Length == 3 && int.TryParse(parts[0], out v) && int.TryParse(parts[1], out o) && int.TryParse(parts[2], out m) && m != 0)
		{
			result = new SafeInt(v, o, m);
			return true;
		}
		// A plain number gets a new random encoding.
		if (parts.Length == 1 && int.TryParse(parts[0], out v))
		{
			result = new SafeInt(v);
			return true;
		}
		return false;
	}

	public override bool Equals (object obj)
	{
		// Throws on null.
		if(obj.GetType() == typeof(int))
			return this.Val == (int)obj;
		else if(obj.GetType() == typeof(SafeInt))
			return this.Val == ((SafeInt)obj).Val;
		
		return base.Equals (obj);
	}
	
	public override int GetHashCode ()
	{
		return this.Val.GetHashCode();
	}
	
	public static implicit operator int(SafeInt a){
		return a.Val;
	}
	public static implicit operator SafeInt(int a){
		return new SafeInt(a);
	}
	
	public static SafeInt operator +(SafeInt a, SafeInt b){
		return new SafeInt(a.Val + b.Val);
	}
	public static SafeInt operator +(SafeInt a, int b){
		return new SafeInt(a.Val + b);
	}
	public static SafeInt operator +(int a, SafeInt b){
		return new SafeInt(a + b.Val);
	}
	
	public static SafeInt operator -(SafeInt a, SafeInt b){
		return new SafeInt(a.Val - b.Val);
	}
	public static SafeInt operator -(SafeInt a, int b){
		return new SafeInt(a.Val - b);
	}
	public static SafeInt operator -(int a, SafeInt b){
		return new SafeInt(a - b.Val);
	}
	
	public static SafeInt operator *(SafeInt a, SafeInt b){
		return new SafeInt(a.Val * b.Val);
	}
	public static SafeInt operator *(SafeInt a, int b){
		return new SafeInt(a.Val * b);
	}
	public static SafeInt operator *(int a, SafeInt b){
		return new SafeInt(a * b.Val);
	}
	
	/// <summary>
	/// A divisor that decodes to 0 throws DivideByZeroException.
	/// </summary>
	public static SafeInt operator /(SafeInt a, SafeInt b){
		return new SafeInt(a.Val / b.Val);
	}
	public static SafeInt operator /(SafeInt a, int b){
		return new SafeInt(a.Val / b);
	}
	public static SafeInt operator /(int a, SafeInt b){
		return new SafeInt(a / b.Val);
	}
	
	public static bool operator ==(SafeInt a, SafeInt b) {
		return a.Val == b.Val;
	}
	public static bool operator ==(SafeInt a, int b) {
		return a.Val == b;
	}
	public static bool operator ==(int a, SafeInt b) {
		return a == b.Val;
	}
	
	public static bool operator !=(SafeInt a, SafeInt b) {
		return !(a.Val == b.Val);
	}
	public static bool operator !=(SafeInt a, int b) {
		return !(a.Val == b);
	}
	public static bool operator !=(int a, SafeInt b) {
		return !(a == b.Val);
	}
}
