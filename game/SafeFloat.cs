/*
 * Keeps a float in memory only in encoded form, value times a random multiplier plus a random
 * offset, and decodes it on each read of Val. Each write draws a new offset in [-1000, 1000] and a
 * multiplier of magnitude 0.01 to 100 with a random sign. Arithmetic operators decode their
 * operands, compute on plain floats and encode the result afresh; equality and hashing also
 * compare decoded values.
 */
using UnityEngine;

[System.Serializable]
public struct SafeFloat
{
	[SerializeField,HideInInspector] private float value;
	[SerializeField,HideInInspector] private float offset;
	[SerializeField,HideInInspector] private float mult;
	
	
	/// <summary>
	/// Zeroes the fields before setting Val, because a struct constructor must assign every field.
	/// </summary>
	public SafeFloat(float val) {
		value = offset = 0f;
		mult = 1f;
		this.Val = val;
	}
	
	/// <summary>
	/// Stores an already encoded triple as given, such as the parts ToString writes, without
	/// encoding it again.
	/// </summary>
	public SafeFloat(float value, float offset, float mult){
		this.value = value;
		this.offset = offset;
		this.mult = mult;
	}
	
	public float Val {
		get {
			// A default struct has mult 0; treating it as 1 makes it decode to (0 − 0) / 1 = 0.
			if(mult == 0f) mult = 1f;
			return (value - offset) / mult;
		}
		set {
			offset = Random.Range(-1000f,1000f);
			bool negate = Random.value > 0.5f;
			mult = 0f;
			while(mult == 0f)
				mult = Random.Range(0.01f,100f) * (negate ? 1 : -1);
			// Here value is the setter's argument, not the field. Storing 5 with multiplier 2 and
			// offset 10 gives 20, and reading gives (20 − 10) / 2 = 5.
			this.value = value * mult + offset;
		}
	}
	
	public override string ToString()
	{
		// Writes the encoded triple, not the decoded number.
		return string.Format("{0}:{1}:{2}",value,offset,mult);
	}
	
	public override bool Equals (object obj)
	{
		if(obj.GetType() == typeof(float))
			return this.Val == (float)obj;
		else if(obj.GetType() == typeof(SafeFloat))
			return this.Val == ((SafeFloat)obj).Val;
		
		return base.Equals (obj);
	}
	
	public override int GetHashCode ()
	{
		return this.Val.GetHashCode();
	}
	
	public static implicit operator float(SafeFloat a){
		return a.Val;
	}
	public static implicit operator SafeFloat(float a){
		return new SafeFloat(a);
	}
	
	public static SafeFloat operator +(SafeFloat a, SafeFloat b){
		return new SafeFloat(a.Val + b.Val);
	}
	public static SafeFloat operator +(SafeFloat a, float b){
		return new SafeFloat(a.Val + b);
	}
	public static SafeFloat operator +(float a, SafeFloat b){
		return new SafeFloat(a + b.Val);
	}
	
	public static SafeFloat operator -(SafeFloat a, SafeFloat b){
		return new SafeFloat(a.Val - b.Val);
	}
	public static SafeFloat operator -(SafeFloat a, float b){
		return new SafeFloat(a.Val - b);
	}
	public static SafeFloat operator -(float a, SafeFloat b){
		return new SafeFloat(a - b.Val);
	}
	
	public static SafeFloat operator *(SafeFloat a, SafeFloat b){
		return new SafeFloat(a.Val * b.Val);
	}
	public static SafeFloat operator *(SafeFloat a, float b){
		return new SafeFloat(a.Val * b);
	}
	public static SafeFloat operator *(float a, SafeFloat b){
		return new SafeFloat(a * b.Val);
	}
	
	public static SafeFloat operator /(SafeFloat a, SafeFloat b){
		return new SafeFloat(a.Val / b.Val);
	}
	public static SafeFloat operator /(SafeFloat a, float b){
		return new SafeFloat(a.Val / b);
	}
	public static SafeFloat operator /(float a, SafeFloat b){
		return new SafeFloat(a / b.Val);
	}
	
	public static bool operator ==(SafeFloat a, SafeFloat b) {
		return a.Val == b.Val;
	}
	public static bool operator ==(SafeFloat a, float b) {
		return a.Val == b;
	}
	public static bool operator ==(float a, SafeFloat b) {
		return a == b.Val;
	}
	
	public static bool operator !=(SafeFloat a, SafeFloat b) {
		return !(a.Val == b.Val);
	}
	public static bool operator !=(SafeFloat a, float b) {
		return !(a.Val == b);
	}
	public static bool operator !=(float a, SafeFloat b) {
		return !(a == b.Val);
	}
}
