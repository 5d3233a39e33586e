/*
 * Drives the map camera's pan and zoom from touch callbacks (OnPress, OnDrag, OnClick, OnScroll)
 * that read UICamera's current touch, from plus and minus keys, and from ZoomTo tweens. Position
 * and orthographic size each pass through a Kinematics smoother: input only sets targets, and
 * LateUpdate advances panKm and pinchKm and writes the results to the camera. mapPosition is a
 * world-space anchor adjusted on every press and release so the pan target equals the camera
 * position at press plus the finger's world-space drag, reversed. UpdateBoundsAndScale recomputes
 * pan bounds and objectsScale whenever the size changes, and following an object steers the target
 * until a touch starts.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Map
{
    public class MapPanZoom : MonoBehaviour
    {
        private const float PINCH_SMOOTHER = 1f;

        /// <summary>
        /// Camera placement stored in a hashtable under "posx", "posy", "zoom" and "duration".
        /// </summary>
        public class MapPanZoomDescription
        {
            public int m_PositionX;
            public int m_PositionY;
            public float m_Zoom;
            public float m_Duration;

            public void FromHashtable(System.Collections.Hashtable h)
            {
                // A null hashtable leaves every field unchanged; a non-null one must hold all four
                // keys, since each value is read through ToString and parsed.
                if ( h != null )
                {
                    m_PositionX = int.Parse( h["posx"].ToString() );
                    m_PositionY = int.Parse( h["posy"].ToString() );
                    m_Zoom = float.Parse( h["zoom"].ToString() );
                    m_Duration = float.Parse( h["duration"].ToString() );
                }
            }

            public System.Collections.Hashtable ToHashtable()
            {
                return new System.Collections.Hashtable
                {
                    {"posx", m_PositionX},
                    {"posy", m_PositionY},
                    {"zoom", m_Zoom},
                    {"duration", m_Duration}
                };
            }
        }

        /// <summary>
        /// TouchInfo is a class, so OnDrag writing screenPoint through a local updates controlTouch
        /// or pairTouch in place; pairDistance and startScale are only used on controlTouch.
        /// </summary>
        private class TouchInfo
        {
            public int touchId;
            public bool active;
            public float pairDistance;
            public float startScale;
            public Vector2 screenPoint;
        }

        public Map map;
        public Camera mapCamera;

        /// <summary>
        /// World-space area the visible view must stay within; UpdateBoundsAndScale shrinks it by
        /// half the view size to get the pan bounds.
        /// </summary>
        public Rect panBounds = new Rect( -1000f, -1000f, 2000f, 2000f );
        //note все что ниже панели будет Rect panObjectsBounds
        [System.NonSerialized]
        public Rect panObjectsBounds = new Rect();

        /// <summary>
        /// Extra margin around the pan bounds used for the pan limit.
        /// </summary>
        public float panBorder = 100f;

        /// <summary>
        /// pinchMin..pinchMax clamp scroll, key and tween zooms, while touch pinching is clamped to
        /// the wider pinchMinLimit..pinchMaxLimit range.
        /// </summary>
        public float pinchDefault = 0.4f;
        public float pinchMin = 0.15f;
        public float pinchMax = 3.8f;

        public float pinchMinLimit = 0.2f;
        public float pinchMaxLimit = 4f;

        public MapPanZoomDescription m_SavedData = null;

        private Kinematics.Vector2 panKm;

        private Kinematics.Value pinchKm;
        /// <summary>
        /// Last requested size shared by pinch, scroll and key input; it can differ from
        /// pinchKm.current after a tween or SetPinch.
        /// </summary>
        private float pinch;

        [System.NonSerialized]
        public bool panEnabled = true;
        [System.NonSerialized]
        public bool pinchEnabled = true;

        private bool m_ScrollLocked;

        private Tween.Base tween;

        /// <summary>
        /// The first finger down drives panning; pairTouch adds pinching around the midpoint of
        /// both.
        /// </summary>
        private MapPanZoom.TouchInfo controlTouch = new MapPanZoom.TouchInfo();
        private MapPanZoom.TouchInfo pairTouch = new MapPanZoom.TouchInfo();

        /// <summary>
        /// While a finger is down the pan target is camPosition - mapPosition; otherwise
        /// mapPosition tracks -panKm.current so the next press starts from the current view.
        /// </summary>
        private Vector2 mapPosition = Vector2.zero;
        private Vector2 camPosition = Vector2.zero;
        private Vector3 objectsScale = Vector3.one;

        //WARNING: Если при движении за объектом объект не находится на автоматической позиции
        //         достаточно ставить 0.02 в x или в y для смещения. НЕ УДАЛЯТЬ ВЕКТОР
        private Vector2 m_FollowShift = Vector2.zero;

        /// <summary>
        /// True while the last ZoomTo or LongZoomTo tween has running time.
        /// </summary>
        public bool IsZooming
        {
            get
            {
                return tween != null && tween.runningTime > 0f;
            }
        }

        private Transform m_ObjectToFollow;
        private bool m_IsFollowing;
        public bool IsFollowing
        {
            get
            {
                return m_IsFollowing;
            }
        }

        public Vector3 GetObjectsScale()
        {
            return objectsScale;
        }
        public float GetOrthographicSize()
        {
            return mapCamera.orthographicSize;
        }
        public float GetPinch()
        {
            return pinchKm.current;
        }
        /// <summary>
        /// Jumps at once: current and target size are both set, the camera size is written
        /// immediately, and the pan target is reset to zero.
        /// </summary>
        public void SetPinch(float f)
        {
            pinchKm.current = f;
            pinchKm.SetExactTarget(f);
            panKm.SetExactTarget(Vector2.zero);
            mapCamera.orthographicSize = pinchKm.current;
        }
        public Vector2 GetPosition()
        {
            return panKm.current;
        }

        public void LockScroll()
        {
            m_ScrollLocked = true;
        }
        public void UnlockScroll()
        {
            m_ScrollLocked = false;
        }

        public Tween.Base ZoomTo( float zoom, Vector2 position, float time = 0.5f, float delay = 0f )
        {
            string tweenName = mapCamera.name;
            // Stopping any tween with the camera-name tag keeps two zooms from writing targets at
            // the same time.
            Tween.Stop( new string[] { tweenName + "_zoom-to" } );

            Vector2 startPosition = panKm.current;
            float startPinch = pinchKm.current;
            // The end size is clamped first; e.g. zoom 10 with pinchMax 3.8 animates to 3.8, and
            // each update sets exact targets along the eased path from the start position and
            // size.
            float finalPinch = Mathf.Clamp( zoom, pinchMin, pinchMax );
            tween = Tween.Value( time, delay )
                .From( 0f ).To( 1f )
                .OnUpdate( f =>
                {
                    float a = Tween.Ease.easeInOutQuad( f );
                    panKm.SetExactTarget( Vector2.Lerp( startPosition, position, a ) );
                    pinchKm.SetExactTarget( Mathf.Lerp( startPinch, finalPinch, a ) );
                } )
                .Tags( new string[] { tweenName + "_zoom-to" } )
                .RealTime.Start();
            return tween;
        }

        /// <summary>
        /// Same as ZoomTo except for quartic easing, which lingers longer at both ends of the move.
        /// </summary>
        public Tween.Base LongZoomTo( float zoom, Vector2 position, float time = 0.5f, float delay = 0f )
        {
            string tweenName = mapCamera.name;
            Tween.Stop( new string[] { tweenName + "_zoom-to" } );

            Vector2 startPosition = panKm.current;
            float startPinch = pinchKm.current;
            float finalPinch = Mathf.Clamp( zoom, pinchMin, pinchMax );
            tween = Tween.Value( time, delay )
                .From( 0f ).To( 1f )
                .OnUpdate( f =>
                {
                    float a = Tween.Ease.easeInOutQuart( f );
                    panKm.SetExactTarget( Vector2.Lerp( startPosition, position, a ) );
                    pinchKm.SetExactTarget( Mathf.Lerp( startPinch, finalPinch, a ) );
                } )
                .Tags( new string[] { tweenName + "_zoom-to" } )
                .RealTime.Start();
            return tween;
        }

        [ContextMenu( "ReleaseTouches" )]
        public void ReleaseTouches()
        {
            ReleaseControlTouch();
            ReleasePairTouch();
        }

        public void SetTargetPosition( Vector2 pos )
        {
            panKm.SetExactTarget( pos );
        }

        public void SetObjectToFollow( Transform objectToFollow, Vector2 followShift )
        {
            m_ObjectToFollow = objectToFollow;
            m_FollowShift = followShift;
            m_IsFollowing = true;
        }

        public void StopFollowing()
        {
            m_ObjectToFollow = null;
            m_FollowShift = Vector2.zero;
            m_IsFollowing = false;
        }

        private void Awake()
        {
            panKm = new Kinematics.Vector2( Vector2.zero );
            // Starts centred at zero with size pinchDefault clamped into pinchMin..pinchMax;
            // mapCamera must be assigned before Awake because UpdateBoundsAndScale reads it.
            pinch = pinchDefault;

            pinchKm = new Kinematics.Value( Mathf.Clamp( pinchDefault, pinchMin, pinchMax ) );
            pinchKm.SetBounds( pinchMin, pinchMax );
            pinchKm.SetLimit( pinchMinLimit, pinchMaxLimit );          

            m_SavedData = null;
            
            UpdateBoundsAndScale();

            //ставим ограницения район передвижения объектов на 0.5 - TopPanel и на 1м по краям
            panObjectsBounds.xMin = panBounds.xMin + 1f;
            panObjectsBounds.yMin = panBounds.yMin + 0.5f;
            panObjectsBounds.xMax = panBounds.xMax - 1f;
            panObjectsBounds.yMax = panBounds.yMax - 1f;

            // Lets TouchLocker drop both touches through this component.
            TouchLocker.releaseTouches = ReleaseTouches;
        }

        private void OnEnable()
        {
            // Touches recorded before the component was disabled are discarded so LateUpdate does
            // not act on them.
            controlTouch.active = false;
            pairTouch.active = false;
        }

        private void LateUpdate()
        {
            if ( controlTouch.active && pairTouch.active )
            {
                // Adding 1 keeps the divisor above zero when both points coincide. Example:
                // startScale 1 and a start distance of 201 (200 px + 1); spreading to 401 gives 1
                // × 201 / 401 ≈ 0.5, so spreading fingers shrinks the size and zooms in.
                float distance = GetTouchesDistance() + 1f;
                pinch = controlTouch.startScale * controlTouch.pairDistance / distance;
                // Past a limit, pairDistance is rewritten so the current spread maps exactly onto
                // that limit; e.g. limit 4, distance 50 and startScale 1 give pairDistance 200, so
                // reversing the fingers changes the size at once instead of first working off the
                // overshoot.
                if ( pinch > pinchMaxLimit )
                {
                    controlTouch.pairDistance = pinchMaxLimit * distance / controlTouch.startScale;
                }
                else
                {
                    if ( pinch < pinchMinLimit )
                    {
                        controlTouch.pairDistance = pinchMinLimit * distance / controlTouch.startScale;
                    }
                }
                pinch = Mathf.Clamp( pinch, pinchMinLimit, pinchMaxLimit );
                pinchKm.SetTarget( pinch );
            }
            // Bounds and object scale are recomputed only on frames where the size smoother
            // reports a change.
            if ( pinchKm.Update() )
            {
                mapCamera.orthographicSize = pinchKm.current;

                UpdateBoundsAndScale();
            }
            if ( controlTouch.active )
            {
                // Any active touch ends following.
                StopFollowing();

                Vector3 position = controlTouch.screenPoint;
                if ( pairTouch.active )
                {
                    position = ( controlTouch.screenPoint + pairTouch.screenPoint ) / 2f;
                }
                // Negative of the touch point relative to the camera, or of the two-finger
                // midpoint while pinching.
                camPosition = -ScreenToWorld( position );
            }
            if ( controlTouch.active )
            {
                // The press settings (follow speed 0.9, magnitude 30, inertia 6) are restored once
                // inertia has dropped below 20, and inertia is raised to 40 while two fingers are
                // down.
                if ( panKm.inertia.x < 20f )
                {
                    panKm.followSpeed.x = 0.9f;
                    panKm.magnitude.x = 30f;
                    panKm.inertia.x = 6f;
                }
                if ( panKm.inertia.y < 20f )
                {
                    panKm.followSpeed.y = 0.9f;
                    panKm.magnitude.y = 30f;
                    panKm.inertia.y = 6f;
                }
                if ( pairTouch.active )
                {
                    panKm.inertia.x = ( panKm.inertia.y = 40f );
                }

                // Horizontal only: when the target passes maxTargetLimit, mapPosition absorbs the
                // overshoot so the target sits on the edge and reversing the drag moves away at
                // once. Example: xMin -1095 and target x -1100 add -5 to mapPosition.x, giving
                // target -1095.
                Vector2 a = camPosition - mapPosition;
                if ( a.x < panKm.maxTargetLimit.xMin )
                {
                    mapPosition.x += a.x - panKm.maxTargetLimit.xMin;
                }
                else
                {
                    if ( a.x > panKm.maxTargetLimit.xMax )
                    {
                        mapPosition.x += a.x - panKm.maxTargetLimit.xMax;
                    }
                }

                a = camPosition - mapPosition;
                panKm.SetTarget( a );
            }
            else
            {
                if ( !IsFollowing )
                {
                    mapPosition = -panKm.current;
                }
                else
                {
                    // While following, the target becomes the object's position plus
                    // m_FollowShift, minus the screen centre expressed relative to the camera.
                    mapPosition = -m_ObjectToFollow.position;
                    mapPosition += -m_FollowShift;

                    Vector2 screenCenter = new Vector2( mapCamera.pixelWidth / 2, mapCamera.pixelHeight / 2 );
                    camPosition = -ScreenToWorld( screenCenter );
                    Vector2 distance = camPosition - mapPosition;
                    panKm.SetTarget( distance );
                }
            }
            if ( panKm.Update() )
            {
                Vector3 position = panKm.current;
                // Depth is tied to size: size 2 puts the camera at z = -2, size 3.8 at z = -2.9.
                position.z = -pinchKm.current / 2f - 1f;

                mapCamera.transform.localPosition = position;
            }
        }

        private void UpdateBoundsAndScale()
        {
            // Viewport (1,1) minus the camera position gives half the visible width and height in
            // world units, so the bounds keep the view's edges inside panBounds and the limit
            // allows panBorder more. Example: panBounds -1000..1000 and half-width 5 give bounds
            // -995..995 and limit -1095..1095.
            Vector3 lowerRightPoint = mapCamera.ViewportToWorldPoint( Vector3.one ) - mapCamera.transform.localPosition;

            float minX = panBounds.xMin + lowerRightPoint.x;
            float minY = panBounds.yMin + lowerRightPoint.y;
            float maxX = panBounds.xMax - lowerRightPoint.x;
            float maxY = panBounds.yMax - lowerRightPoint.y;
            panKm.SetBounds( minX, maxX, minY, maxY );
            panKm.SetLimit( minX - panBorder, maxX + panBorder, minY - panBorder, maxY + panBorder );
            // Object scale is size over the midpoint of the touch limits, with square-root damping
            // below 1; with default limits the midpoint is 2.1, so size 4.2 gives 2 and size 0.525
            // gives sqrt(0.25) = 0.5.
            float middleZoom = ( pinchMaxLimit + pinchMinLimit ) / 2f;
            float scale = mapCamera.orthographicSize / middleZoom;
            if ( scale < 1f )
            {
                scale = Mathf.Sqrt( scale );
            }
            objectsScale.x = ( objectsScale.y = scale );

            Vector3 zPosition = mapCamera.transform.localPosition;
            zPosition.z = -pinchKm.current / 2f - 1f;
            mapCamera.transform.localPosition = zPosition;
        }
        private float GetTouchesDistance()
        {
            Vector2 screenPoint = controlTouch.screenPoint;
            Vector2 screenPoint2 = pairTouch.screenPoint;
            return ( screenPoint - screenPoint2 ).magnitude;
        }

        public void OnPress( bool down )
        {
            if ( down )
            {
                // Presses are ignored while there is no objects controller or a moving object has
                // its finger down, leaving that drag to the object.
                if ( map.MapObjectsController == null || ( map.MapObjectsController.movingObject != null && map.MapObjectsController.movingObject.move.FingerIsDown() ) )
                    return;

                MapPanZoom.TouchInfo touchInfo = new MapPanZoom.TouchInfo();
                touchInfo.active = true;
                touchInfo.touchId = UICamera.currentTouchID;
                touchInfo.screenPoint = UICamera.currentTouch.pos;

                if ( !controlTouch.active && panEnabled )
                {
                    controlTouch = touchInfo;
                    // Subtracting the press point here and adding the current point back on
                    // release makes the target the camera position at press plus the finger's
                    // world-space travel, reversed.
                    mapPosition -= ScreenToWorld( touchInfo.screenPoint );
                    panKm.followSpeed.x = ( panKm.followSpeed.y = 0.9f );
                    panKm.magnitude.x = ( panKm.magnitude.y = 30f );
                    panKm.inertia.x = ( panKm.inertia.y = 6f );
                }
                else
                {
                    if ( !pairTouch.active && pinchEnabled )
                    {
                        pairTouch = touchInfo;
                        panKm.inertia.x = ( panKm.inertia.y = 40f );

                        // The spread plus 1 and the current size become the reference for the
                        // pinch ratio in LateUpdate; the mapPosition shift moves the anchor from
                        // the first finger to the midpoint so the view does not jump.
                        controlTouch.pairDistance = GetTouchesDistance() + 1f;
                        controlTouch.startScale = pinchKm.current;
                        mapPosition += ScreenToWorld( controlTouch.screenPoint ) - ScreenToWorld( ( controlTouch.screenPoint + pairTouch.screenPoint ) / 2f );
                    }
                }
            }
            else
            {
                if ( controlTouch.active && controlTouch.touchId == UICamera.currentTouchID )
                {
                    if ( pairTouch.active )
                    {
                        // When the first finger lifts while a second is down, the two are swapped
                        // and the old first finger released as the pair, so the remaining finger
                        // becomes the panning touch and the anchor moves to it without a jump.
                        MapPanZoom.TouchInfo touchInfo = pairTouch;
                        pairTouch = controlTouch;
                        controlTouch = touchInfo;
                        ReleasePairTouch();
                    }
                    else
                    {
                        ReleaseControlTouch();
                    }
                }
                else
                {
                    if ( pairTouch.active && pairTouch.touchId == UICamera.currentTouchID )
                    {
                        ReleasePairTouch();
                    }
                }
            }
        }
        private void ReleaseControlTouch()
        {
            if ( controlTouch.active )
            {
                controlTouch.active = false;
                // Undoes the offset subtracted at press, leaving mapPosition as the anchor with no
                // finger down.
                mapPosition += ScreenToWorld( controlTouch.screenPoint );
                camPosition = Vector2.zero;
            }
        }

        private void ReleasePairTouch()
        {
            if ( pairTouch.active )
            {
                pairTouch.active = false;
                // Reverses the midpoint shift applied when the second finger went down, using
                // current positions, so panning continues from the remaining finger.
                mapPosition -= ScreenToWorld( controlTouch.screenPoint ) - ScreenToWorld( ( controlTouch.screenPoint + pairTouch.screenPoint ) / 2f );
            }
        }
        private Vector2 ScreenToWorld( Vector2 point )
        {
            // Camera-relative world point, so the anchor arithmetic does not depend on where the
            // camera currently sits.
            return mapCamera.ScreenToWorldPoint( point ) - mapCamera.transform.localPosition;
        }
        public void OnClick()
        {
            // A tap clears the selected object and selected location and drops an existing moving
            // object; a newly created one is left as it is.
            if (map.MapObjectsController != null && map.MapObjectsController.selectedObject != null)
                map.MapObjectsController.selectedObject.select.UnSelect();

            if (map.m_SelectedLocation != null)
            {
                Quests.GameQuestsSingleton.Instance.GameLocationsManager.Darkness.UnselectLocation(map.m_SelectedLocation);
            }

            if (map.MapObjectsController != null && map.MapObjectsController.movingObject != null && !map.MapObjectsController.movingObject.newCreated)
                map.MapObjectsController.movingObject.move.Drop(false);
        }

        public void OnDrag()
        {
            MapPanZoom.TouchInfo touchInfo;
            // Touch ids matching neither tracked touch are ignored.
            if ( controlTouch.touchId == UICamera.currentTouchID )
            {
                touchInfo = controlTouch;
            }
            else
            {
                if ( pairTouch.touchId != UICamera.currentTouchID )
                {
                    return;
                }
                touchInfo = pairTouch;
            }
            touchInfo.screenPoint = UICamera.currentTouch.pos;
        }

        public void OnScroll( float delta )
        {
            if ( !m_ScrollLocked )
            {
                // A positive delta shrinks the size: a delta of 0.1 lowers it by 0.22, then it is
                // clamped to pinchMin..pinchMax.
                pinch -= delta * 2.2f;
                pinch = Mathf.Clamp( pinch, pinchMin, pinchMax );
                pinchKm.SetTarget( pinch );
            }
        }

        private void Update()
        {
            bool keyPlus = Input.GetKeyDown( KeyCode.Plus ) || Input.GetKeyDown( KeyCode.KeypadPlus );
            bool keyMinus = Input.GetKeyDown( KeyCode.Minus ) || Input.GetKeyDown( KeyCode.KeypadMinus );

            // Plus wins when both keys go down in the same frame.
            if ( keyPlus )
            {
                OnKey( KeyCode.Plus );
            }
            else
            {
                if ( keyMinus )
                {
                    OnKey( KeyCode.Minus );
                }
            }
        }

        public void OnKey( KeyCode key )
        {
            Debug.Log( "OnKeyOnKeyOnKeyOnKey" );
            Debug.Log( "key" + key.ToString() );

            if ( key == KeyCode.Plus )
            {
                // Plus zooms in by lowering the size by 0.4 and minus raises it; the change then
                // plays as a 0.1 s ZoomTo at the current pan position.
                pinch -= 0.4f;
            }
            else
            {
                if ( key == KeyCode.Minus )
                {
                    pinch += 0.4f;
                }
            }
            pinch = Mathf.Clamp( pinch, pinchMin, pinchMax );
            ZoomTo( pinch, panKm.current, 0.1f, 0f );
        }
    }

}
