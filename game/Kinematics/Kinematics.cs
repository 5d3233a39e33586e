/*
 * Smooths a 2D point, a scalar and an angle in degrees toward targets over frames. A setter loads
 * velocity with the gap to the target. Update, called once per frame, moves current by a share of
 * velocity, lets velocity decay, and returns true when there is a change to apply, measured
 * against used. Vector2 and Value also take soft bounds that spring current back and hard limits
 * that clamp it. Once motion settles, frozen makes Update do nothing until a setter runs again.
 */
using UnityEngine;

namespace Kinematics
{
	public class Vector2
	{
		/// <summary>
		/// For each axis, magnitude is the share of velocity applied per second, inertia is the
		/// share lost per second, and followSpeed is the pull toward the target gap.
		/// </summary>
		public UnityEngine.Vector2 followSpeed = new UnityEngine.Vector2(0.9f,0.9f), magnitude = new UnityEngine.Vector2(5.0f,5.0f), inertia = new UnityEngine.Vector2(5.0f,5.0f);
		public float borderDragFactor = 3.0f;
		public UnityEngine.Vector2 current = UnityEngine.Vector2.zero, used = UnityEngine.Vector2.zero, target = UnityEngine.Vector2.zero, velocity = UnityEngine.Vector2.zero;
		public Rect bounds = Rect.MinMaxRect(float.MinValue,float.MinValue,float.MaxValue,float.MaxValue), limit = Rect.MinMaxRect(float.MinValue,float.MinValue,float.MaxValue,float.MaxValue), maxTargetLimit = Rect.MinMaxRect(float.MinValue,float.MinValue,float.MaxValue,float.MaxValue);
		/// <summary>
		/// hasXTarget and hasYTarget make an axis keep steering toward target. SetTarget clears
		/// them, so the value only coasts from one impulse.
		/// </summary>
		private bool frozen = false, hasXTarget = false, hasYTarget = false, hasBounds = false, hasLimit = false;
	
		public Vector2(UnityEngine.Vector2 initialValue) { current = target = initialValue; used = current + UnityEngine.Vector2.one; }
		public void SetTarget(UnityEngine.Vector2 t) { UpdateTarget(t); hasXTarget = hasYTarget = false; }
		public void RemoveTarget() { hasXTarget = hasYTarget = false; }
		public void SetExactTarget(UnityEngine.Vector2 t) { UpdateTarget(t); hasXTarget = hasYTarget = true; }
		private void UpdateTarget(UnityEngine.Vector2 t)
		{
			if(hasBounds)
			{
				// Past a bound, the overshoot is divided by borderDragFactor: with bounds.xMin 0
				// and factor 3, a target x of -9 becomes -3.
				if(t.x < bounds.xMin) t.x = (t.x - bounds.xMin) / borderDragFactor + bounds.xMin;
				else if(t.x > bounds.xMax) t.x = (t.x - bounds.xMax) / borderDragFactor + bounds.xMax;
				if(t.y < bounds.yMin) t.y = (t.y - bounds.yMin) / borderDragFactor + bounds.yMin;
				else if(t.y > bounds.yMax) t.y = (t.y - bounds.yMax) / borderDragFactor + bounds.yMax;
			}
			t.x = Mathf.Clamp(t.x, limit.xMin, limit.xMax);
			t.y = Mathf.Clamp(t.y, limit.yMin, limit.yMax);
			target = t;
			velocity = t - current;
			frozen = false;
		}
		public void SetBounds(float minx, float maxx, float miny, float maxy)
		{
			// A reversed range collapses to its midpoint: minx 10 and maxx 4 both become 7.
			if(minx > maxx) minx = maxx = (minx+maxx)/2.0f; if(miny > maxy) miny = maxy = (miny+maxy)/2.0f;
			bounds.xMin = minx; bounds.xMax = maxx; bounds.yMin = miny; bounds.yMax = maxy; hasBounds = true; frozen = false;
		}
		public void SetLimit(float minx, float maxx, float miny, float maxy)
		{
			if(minx > maxx) minx = maxx = (minx+maxx)/2.0f; if(miny > maxy) miny = maxy = (miny+maxy)/2.0f;
			limit.xMin = minx; limit.xMax = maxx; limit.yMin = miny; limit.yMax = maxy;
			// The widening uses bounds only if SetBounds was called first: limit.xMin -2,
			// bounds.xMin 0 and factor 3 give maxTargetLimit.xMin = -2 + 3*(-2) = -8.
			maxTargetLimit = limit;
			if(hasBounds)
			{
				maxTargetLimit.xMin += borderDragFactor*(limit.xMin - bounds.xMin); maxTargetLimit.xMax += borderDragFactor*(limit.xMax - bounds.xMax);
				maxTargetLimit.yMin += borderDragFactor*(limit.yMin - bounds.yMin); maxTargetLimit.yMax += borderDragFactor*(limit.yMax - bounds.yMax);
			}
			hasLimit = true; frozen = false;
		}
		public bool Update()
		{
			if(!frozen)
			{
				float delta = Time.deltaTime;
				// Clamp01 caps each step at the whole velocity; magnitude 5 at 60 frames per
				// second applies about 8% of it.
				current.x += velocity.x * Mathf.Clamp01(delta * magnitude.x); current.y += velocity.y * Mathf.Clamp01(delta * magnitude.y);
				velocity.x -= velocity.x * Mathf.Clamp01(delta * inertia.x); velocity.y -= velocity.y * Mathf.Clamp01(delta * inertia.y);
				if(hasBounds)
				{
					// Once current has passed a bound and isn't moving back in, the axis locks its
					// target to the bound and switches to stiffer tuning, which nothing in this
					// class sets back.
					if(current.x < bounds.xMin && (target.x < bounds.xMin || velocity.x <= 0.0f)) { hasXTarget = true; target.x = bounds.xMin; inertia.x = 15.0f; followSpeed.x = 0.2f; magnitude.x = 10.0f; } else if(current.x > bounds.xMax && (target.x > bounds.xMax || velocity.x >= 0.0f)) { hasXTarget = true; target.x = bounds.xMax; inertia.x = 15.0f; followSpeed.x = 0.2f; magnitude.x = 10.0f; }
					if(current.y < bounds.yMin && (target.y < bounds.yMin || velocity.y <= 0.0f)) { hasYTarget = true; target.y = bounds.yMin; inertia.y = 15.0f; followSpeed.y = 0.2f; magnitude.y = 10.0f; } else if(current.y > bounds.yMax && (target.y > bounds.yMax || velocity.y >= 0.0f)) { hasYTarget = true; target.y = bounds.yMax; inertia.y = 15.0f; followSpeed.y = 0.2f; magnitude.y = 10.0f; }
					// These steering lines sit inside the hasBounds block, so without SetBounds an
					// exact target gets only its first impulse.
					if(hasXTarget) velocity.x = Mathf.Lerp(velocity.x, target.x - current.x, followSpeed.x);
					if(hasYTarget) velocity.y = Mathf.Lerp(velocity.y, target.y - current.y, followSpeed.y);
				}
				if(hasLimit)
				{
					if(current.x < limit.xMin) current.x = limit.xMin; if(current.x > limit.xMax) current.x = limit.xMax;
					if(current.y < limit.yMin) current.y = limit.yMin; if(current.y > limit.yMax) current.y = limit.yMax;
				}
				// The change test sums both axes: moves of 0.0003 in x and 0.0003 in y count, and
				// that position becomes used.
				if(Mathf.Abs(current.x-used.x)+Mathf.Abs(current.y-used.y) > 0.0005f) { used = current; return true; }
				// This is reached only on a frame with no reported change. An axis settles when
				// its velocity, plus its remaining gap if it holds an exact target, is below
				// 0.0005.
				frozen = (Mathf.Abs(velocity.x) + (hasXTarget ? Mathf.Abs(current.x - target.x) : 0.0f) < 0.0005f) && (Mathf.Abs(velocity.y) + (hasYTarget ? Mathf.Abs(current.y - target.y) : 0.0f) < 0.0005f);
			}
			return false;
		}
	}
	
	public class Value
	{
		public float inertia = 30.0f;
		public float current = 0.0f, used = 0.0f, target = 0.0f, velocity = 0.0f;
		private float minValue = 0.0f, maxValue = 0.0f, minLimit = 0.0f, maxLimit = 0.0f;
		private bool frozen = false, hasTarget = false, hasBounds = false, hasLimit = false;
		public Value(float initialValue) { current = target = initialValue; used = current + 1.0f; }
		public void SetTarget(float t) { target = t; velocity = t - current; frozen = hasTarget = false; }
		public void SetExactTarget(float t) { target = t; velocity = t - current; frozen = false; hasTarget = true;}
		public void SetBounds(float min, float max) { if(min > max) min = max = (min+max)/2.0f; minValue = min; maxValue = max; hasBounds = true; frozen = false; }
		public void SetLimit(float min, float max) { if(min > max) min = max = (min+max)/2.0f; minLimit = min; maxLimit = max; hasLimit = true; frozen = false; }
		public bool Update()
		{
			if(!frozen)
			{
				// Value uses a fixed rate of 25 per second instead of magnitude, so at 60 frames
				// per second about 42% of velocity is applied.
				current += velocity * Mathf.Clamp01(Time.deltaTime * 25.0f); velocity -= velocity * Mathf.Clamp01(Time.deltaTime * inertia);
				if(hasBounds)
				{
					// Unlike Vector2, any overshoot locks target to the nearest bound, and the
					// spring pulls at half strength.
					if(current < minValue) { hasTarget = true; target = minValue; } else if(current > maxValue) { hasTarget = true; target = maxValue; }
					if(hasTarget) velocity = Mathf.Lerp(velocity, target - current, 0.5f);
				}
				if(hasLimit)
				{
					if(current < minLimit) current = minLimit; if(current > maxLimit) current = maxLimit;
				}
				if(Mathf.Abs(current-used)+Mathf.Abs(target-current)+Mathf.Abs(velocity) > 0.0005f) { used = current; return true; }
				frozen = Mathf.Abs(velocity)+(hasTarget ? Mathf.Abs(current-target) : 0.0f) < 0.0005f;
			}
			return false;
		}
	}
	
	public class Angle
	{
		public float current = 0.0f, used = 0.0f, target = 0.0f, velocity = 0.0f;
		private bool frozen = false, hasTarget = false;
		/// <summary>
		/// The loop lifts negative angles by whole turns before %, since C# % keeps the dividend's
		/// sign: -30 becomes 330.
		/// </summary>
		public Angle(float initialValue) { for(; initialValue < 0.0f; initialValue += 360.0f){} current = target = initialValue % 360.0f; used = current + 1.0f; }
		public void SetTarget(float t) { for(; t < 0.0f; t += 360.0f){} t %= 360.0f; target = t; velocity = GetDelta(); frozen = hasTarget = false; }
		public void SetExactTarget(float t) { SetTarget(t); hasTarget = true; }
		public bool Update()
		{
			if(!frozen)
			{
				if(hasTarget) velocity = Mathf.Lerp(velocity, GetDelta(), 0.25f);
				current += velocity * Time.deltaTime * 10.0f; velocity -= velocity * Time.deltaTime * 10.0f;
				if(current < 0.0f) current += 360.0f; if(current >= 360.0f) current -= 360.0f;
				if(Mathf.Abs(current-used) > 0.0005f) { used = current; return true; }
				frozen = Mathf.Abs(velocity)+(hasTarget ? Mathf.Abs(current-target) : 0.0f) < 0.0005f;
			}
			return false;
		}
		/// <summary>
		/// Returns the shortest signed turn: current 350 and target 10 give -340, which is raised
		/// to +20.
		/// </summary>
		private float GetDelta(){float dt = target - current; if(dt > 180.0f) dt -= 360.0f; else if(dt < -180.0f) dt += 360.0f; return dt;}
	}
}
