/*
 * Drives the locally owned avatar from keyboard, InControl gamepad and touch input, moving,
 * rotating and rescaling its transform directly each frame and pushing it back whenever it passes
 * ±radius on x or z. Update reads input, calls DetectSwipe to sort a touch drag into the static
 * swipeDirection, and routes movement through MoveForward, MoveBackward, MoveUp and MoveDown,
 * which share the ramping speedy and updownspeed fields. The same pass decides whether
 * myTransmitter sends voice and whether the local AudioListener is muted. OnDisconnectedFromPhoton
 * saves the pose to PlayerPrefs and clears media objects, and Start reads the saved disconnect
 * flag to decide whether to run the timed gravity fall. TakeScreen captures a screenshot and hands
 * it to the updateThumb1 coroutine, which waits for the file, shrinks it, uploads it and posts its
 * name to the server; the two share the check and UI fields.
 */
using Jallator.LoginSystem;
using UnityEngine;
using UnityEngine.UI;
using InControl;
using System.Collections;
using System.IO;
using System;

namespace ExitGames.Demos.DemoPunVoice
{
    /// <summary>
    /// Uses animator and rigidBody inherited from BaseController; all per-frame behaviour below is
    /// gated on this client owning the PhotonView.
    /// </summary>
    public class ThirdPersonController : BaseController
    {
        public Camera StandAloneControllerCamera;
        /// <summary>
        /// Per-frame rotation amounts in degrees: x is yaw, z is pitch and y is roll. Update zeroes
        /// them each frame and applies them with one transform.Rotate call.
        /// </summary>
        private float x;
        private float z;
        private float y;
        private Touch touch;
        /// <summary>
        /// Counts frames of a single touch in the upper-right move zone when VR mode is off;
        /// forward movement starts only once it passes 10, and it returns to 0 only in the idle
        /// path of Update.
        /// </summary>
        private int holder;
        /// <summary>
        /// Update switches its Transmit flag for push-to-talk, headset and touch zones, and mutes
        /// the AudioListener whenever it turns transmission on.
        /// </summary>
        public PhotonVoiceRecorder myTransmitter;
        public GvrViewer myGvrViewer;
        public Transform myHighlighter;
        /// <summary>
        /// Latch for the Y key, so holding the key levels the rotation once rather than every
        /// frame.
        /// </summary>
        private bool YToggle = false;
        public SpeechBubble mybubble;
        /// <summary>
        /// Refreshed from InputManager.ActiveDevice at the top of each Update, then read for stick
        /// values and button presses.
        /// </summary>
        InputDevice myDevice;
        /// <summary>
        /// Touch position where the current drag began; each Moved phase compares secondPressPos
        /// against it to get currentSwipe.
        /// </summary>
        private Vector2 firstPressPos;
        private Vector2 secondPressPos;
        private Vector2 currentSwipe;
        /// <summary>
        /// Static, so every instance reads and writes the same swipe state; DetectSwipe sets it and
        /// Update branches on it.
        /// </summary>
        public static Swipe swipeDirection;
        /// <summary>
        /// Horizontal speed in units per second. Each frame of movement adds 0.2 while it is at or
        /// below maxSpeed, so it can end one step past the cap (about 30.2 with the default 30); it
        /// drops to 0 when Update sees no movement input.
        /// </summary>
        public float speedy = 0;
        /// <summary>
        /// Vertical speed for MoveUp and MoveDown, ramped the same way toward maxUDSpeed and reset
        /// to 0 when no up or down input is present.
        /// </summary>
        public float updownspeed = 0;
        /// <summary>
        /// Found by TakeScreen and hidden during capture; updateThumb1 shows it again, so it must
        /// be assigned before that coroutine runs.
        /// </summary>
        private DropDownOptions UI;
        public bool check = false;
        [SerializeField]
        private float movingTurnSpeed = 360;
        public bool toFallOrNot = true;

        /// <summary>
        /// Edge latch for the F key. Starting true means F already held on the first frame does
        /// nothing until it is released and pressed again.
        /// </summary>
        private bool gravityToggle = true;
        private bool zeroToggle = true;

        /// <summary>
        /// Minimum drag length in screen pixels before DetectSwipe names a direction; shorter drags
        /// give Swipe.None.
        /// </summary>
        public float minSwipeLength = 50f;
        public float maxSpeed = 30f;
        public float maxUDSpeed = 15f;
        /// <summary>
        /// Half-width of the square area on x and z; stepping past +radius or -radius pushes the
        /// avatar 15 units back inward.
        /// </summary>
        public int radius = 200;


        /// <summary>
        /// Left empty, so movement routed through this hook does nothing; this class moves the
        /// transform itself in Update and the Move helpers.
        /// </summary>
        protected override void Move(float h, float v)
        {
        }

        /// <summary>
        /// Saves the avatar's position and Euler rotation to PlayerPrefs and sets disconnect to
        /// true, then destroys every scene object found carrying one of four media components.
        /// </summary>
        public void OnDisconnectedFromPhoton()
        {
            Debug.Log("Disconnected Third Person!!!!!!");
            Debug.Log(transform.position.x);
            // Start runs FallToFloor only when this key reads false, so after a disconnect the
            // next Start skips the fall.
            PlayerPrefs.SetString("disconnect", "true");
            PlayerPrefs.SetFloat("PositionX", transform.position.x);
            PlayerPrefs.SetFloat("PositionY", transform.position.y);
            PlayerPrefs.SetFloat("PositionZ", transform.position.z);

            PlayerPrefs.SetFloat("RotationX", transform.eulerAngles.x);
            PlayerPrefs.SetFloat("RotationY", transform.eulerAngles.y);
            PlayerPrefs.SetFloat("RotationZ", transform.eulerAngles.z);

            // FindObjectsOfType returns only active objects, so inactive ones with these
            // components stay. Each loop destroys the whole GameObject, not just the component.
            CubePictureSettings[] cubeClip = FindObjectsOfType(typeof(CubePictureSettings)) as CubePictureSettings[];
            foreach (CubePictureSettings temp in cubeClip)
            {
                Destroy(temp.gameObject);
            }

            SpherePictureSettings[] sphere360Clip = FindObjectsOfType(typeof(SpherePictureSettings)) as SpherePictureSettings[];
            foreach (SpherePictureSettings temp in sphere360Clip)
            {
                Destroy(temp.gameObject);
            }

            PDFStartScript[] slidePDF = FindObjectsOfType(typeof(PDFStartScript)) as PDFStartScript[];
            foreach (PDFStartScript temp in slidePDF)
            {
                Destroy(temp.gameObject);
            }

            OBJPlayerSettings[] objFiles = FindObjectsOfType(typeof(OBJPlayerSettings)) as OBJPlayerSettings[];
            foreach (OBJPlayerSettings temp in objFiles)
            {
                Destroy(temp.gameObject);
            }


        }

        /// <summary>
        /// Runs base setup first, then, only for the owning client, may start the gravity fall,
        /// finds the GvrViewer that Update reads for VR mode and the Highlighter child, and moves
        /// both onto their layers.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            Debug.Log("Outside set location");
            Debug.Log("outside");
            if (this.GetComponent<PhotonView>().isMine)
            {
                // A missing key also skips the fall, because only the exact text false starts it.
                if (PlayerPrefs.GetString("disconnect") == "false")
                    StartCoroutine(FallToFloor());
                myGvrViewer = FindObjectOfType<GvrViewer>();
                myHighlighter = transform.FindDeepChild("Highlighter");
                this.gameObject.SetLayer(8, true);
                myHighlighter.gameObject.SetLayer(9, true);
            }

        }

        /// <summary>
        /// Turns gravity on for two seconds and then off again, letting the avatar drop toward the
        /// floor before it floats under direct control.
        /// </summary>
        public IEnumerator FallToFloor()
        {

            Debug.Log("Fall To Floor");
            // rigidBody comes from the base class and may not be assigned on the first frames, so
            // the coroutine yields each frame until it is.
            while(rigidBody == null)
            {
                Debug.Log("Waiting?????");
                yield return null;
            }

            if (rigidBody != null)
            {
                rigidBody.useGravity = true;

                Debug.Log("Gravity on");
                yield return new WaitForSeconds(2);
                rigidBody.useGravity = false;
                
            }
        }

        /// <summary>
        /// Order matters: rotation inputs are reset, keys and sticks move the avatar, rotation is
        /// applied if any was requested, and only otherwise does the touch, swipe, idle and voice
        /// logic run.
        /// </summary>
        void Update()
        {
            myDevice = InputManager.ActiveDevice;
            if (this.GetComponent<PhotonView>().isMine)
            {
                // Cleared every frame so rotation only happens while a key is held.
                x = 0;
                y = 0;
                z = 0;

                // Arrow keys add 2 degrees of yaw per frame; the Rotate below is not scaled by
                // Time.deltaTime, so turn rate follows frame rate, 120 degrees per second at 60
                // fps.
                if (Input.GetKey(KeyCode.RightArrow))
                {
                    x = x + 2.0f;
                }
                if (Input.GetKey(KeyCode.LeftArrow))
                {
                    x = x - 2.0f;
                }

                // Up arrow or any positive right-stick Y climbs; down input in the same frame then
                // calls MoveDown after MoveUp.
                if (Input.GetKey(KeyCode.UpArrow) || myDevice.RightStickY.Value > 0)
                {

                    MoveUp();
                }

                if (Input.GetKey(KeyCode.DownArrow) || myDevice.RightStickY.Value < 0)
                {
                    MoveDown();
                }

                // Scale changes by 0.2 on each axis every frame the key is held, with no bound
                // here.
                if (Input.GetKey(KeyCode.Plus))
                {
                    transform.localScale += new Vector3(0.2f, 0.2f, 0.2f);
                }

                if (Input.GetKey(KeyCode.Minus))
                {
                    transform.localScale -= new Vector3(0.2f, 0.2f, 0.2f);
                }

                // Comma or the left stick past -0.5 strafes left along transform.right, ramps
                // speedy, then applies the ±radius push. With radius 200 and x at 201 after the
                // move, x becomes 186.
                if (Input.GetKey(KeyCode.Comma) || myDevice.LeftStickX.Value < -0.5f)
                {
                    animator.SetBool("IsWalking", true);
                    transform.position += transform.right * -speedy * Time.deltaTime;

                    if (speedy <= maxSpeed)
                        speedy += 0.2f;

                    if (transform.position.x > radius)
                        this.transform.position += new Vector3(-15.0f, 0, 0);
                    if (transform.position.z > radius)
                        this.transform.position += new Vector3(0, 0, -15.0f);

                    if (transform.position.x < -radius)
                        this.transform.position += new Vector3(15.0f, 0, 0);
                    if (transform.position.z < -radius)
                        this.transform.position += new Vector3(0, 0, 15.0f);
                }
                // Mirror of the left strafe for Period or the stick past 0.5.
                if (Input.GetKey(KeyCode.Period) || myDevice.LeftStickX.Value > 0.5f)
                {
                    animator.SetBool("IsWalking", true);
                    transform.position += transform.right * speedy * Time.deltaTime;
                    if (speedy <= maxSpeed)
                        speedy += 0.2f;

                    if (transform.position.x > radius)
                        this.transform.position += new Vector3(-15.0f, 0, 0);
                    if (transform.position.z > radius)
                        this.transform.position += new Vector3(0, 0, -15.0f);

                    if (transform.position.x < -radius)
                        this.transform.position += new Vector3(15.0f, 0, 0);
                    if (transform.position.z < -radius)
                        this.transform.position += new Vector3(0, 0, 15.0f);
                }

                // Backward needs the stick below -0.1, while forward below fires on any positive
                // value.
                if (Input.GetKey(KeyCode.Delete) || Input.GetKey(KeyCode.Backspace) || myDevice.LeftStickY.Value < -0.1f)
                {
                    MoveBackward();
                }

                if (Input.GetKey(KeyCode.Space) || myDevice.LeftStickY.Value > 0.0f)
                {
                    animator.SetBool("IsWalking", true);
                    MoveForward();
                }

                // U and D set pitch, R and L set roll at half a degree per frame; when both keys
                // of a pair are held the later check wins, D over U and L over R.
                if (Input.GetKey(KeyCode.U))
                {
                    z = 0.5f;
                }

                if (Input.GetKey(KeyCode.D))
                {
                    z = -0.5f;
                }

                if (Input.GetKey(KeyCode.R))
                {
                    y = -0.5f;
                }
                if (Input.GetKey(KeyCode.L))
                {
                    y = 0.5f;
                }

                // Flips the Rigidbody's gravity once per press: gravityToggle stays true while F
                // is held and clears only on release.
                if (Input.GetKey(KeyCode.F) && !gravityToggle)
                {
                    this.GetComponent<Rigidbody>().useGravity = !this.GetComponent<Rigidbody>().useGravity;
                    gravityToggle = true;
                }
                else if (!Input.GetKey(KeyCode.F))
                {
                    gravityToggle = false;
                }

                if (Input.GetKey(KeyCode.Z))
                {
                    if (!zeroToggle)
                    {
                        // Teleports to the object named Spawn Point Character once per Z press;
                        // the lookup runs once for position and again for rotation.
                        this.transform.position = GameObject.Find("Spawn Point Character").transform.position;
                        this.transform.rotation = GameObject.Find("Spawn Point Character").transform.rotation;
                        zeroToggle = true;
                    }
                }
                else
                {
                    zeroToggle = false;
                }

                if (Input.GetKey(KeyCode.Y))
                {
                    if (!YToggle)
                    {
                        // Keeps only the yaw and clears pitch and roll, levelling the avatar while
                        // it faces the same way.
                        this.transform.rotation = Quaternion.Euler(0,transform.rotation.eulerAngles.y,0);
                        YToggle = true;
                    }
                }
                else
                {
                    YToggle = false;
                }

                // Any rotation input replaces the touch and idle logic for this frame, so voice
                // switching and idle speed resets are skipped while rotating.
                if (x != 0 || y != 0 || z != 0)
                {
                    if (animator != null)
                        animator.SetBool("IsWalking", true);
                    this.transform.Rotate(-z, x, y);
                }
                else
                {
                    // This whole branch runs only if an animator exists. Space, a mouse click this
                    // frame or any touch takes the touch and swipe path; otherwise the idle and
                    // voice path runs.
                    if (animator != null)
                        if (Input.GetKey(KeyCode.Space) || Input.GetMouseButtonDown(0) || Input.touchCount > 0)
                        {
                            this.DetectSwipe();
                            // With no swipe, a single touch is read as a hold on screen zones,
                            // laid out differently in VR and non-VR mode.
                            if (swipeDirection == global::Swipe.None)
                            {
                                if (Input.touchCount == 1)
                                {
                                    if (myGvrViewer.VRModeEnabled)
                                    {
                                        // Touch y counts up from the bottom of the screen and
                                        // Screen.height / 5 is integer division; on a
                                        // 1080-pixel-high screen, touches above 216 move forward
                                        // in the right half and start transmitting in the left
                                        // half.
                                        if (Input.GetTouch(0).position.y > Screen.height / 5)
                                        {
                                            if (Input.GetTouch(0).position.x > Screen.width / 2)
                                            {
                                                MoveForward();
                                            }
                                        }
                                        if (Input.GetTouch(0).position.y > Screen.height / 5)
                                        {
                                            if (Input.GetTouch(0).position.x < Screen.width / 2)
                                            {
                                                AudioListener.volume = 0f;
                                                myTransmitter.Transmit = true;
                                            }
                                        }
                                    }
                                    // Non-VR zones use thirds: above the bottom third and right of
                                    // the left third walks forward after the holder delay; the
                                    // bottom strip right of the left third transmits. Touches in
                                    // the left third do nothing here.
                                    if (!myGvrViewer.VRModeEnabled)
                                    {
                                        if (Input.GetTouch(0).position.y > Screen.height / 3)
                                        {
                                            if (Input.GetTouch(0).position.x > Screen.width / 3)
                                            {
                                                animator.SetBool("IsWalking", true);
                                                // holder resets only in the idle path, so a finger
                                                // kept down stays past 10 and forward motion
                                                // continues every frame.
                                                holder++;
                                                if (holder > 10)
                                                    MoveForward();
                                            }
                                        }
                                        if (Input.GetTouch(0).position.y < Screen.height / 3)
                                        {
                                            if (Input.GetTouch(0).position.x > Screen.width / 3)
                                            {
                                                AudioListener.volume = 0f;
                                                myTransmitter.Transmit = true;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Swipe.Down moves backward here as well as inside DetectSwipe, so
                                // such a frame calls MoveBackward twice. Swipe.Up has no case and
                                // gives no movement.
                                if (swipeDirection == global::Swipe.Down)
                                {
                                    animator.SetBool("IsWalking", true);
                                    MoveBackward();
                                }

                                if (swipeDirection == global::Swipe.Left)
                                {
                                    animator.SetBool("IsWalking", true);
                                    transform.position += transform.right * -speedy * Time.deltaTime;
                                    if (speedy <= maxSpeed)
                                        speedy += 0.2f;
                                }
                                if (swipeDirection == global::Swipe.Right)
                                {
                                    animator.SetBool("IsWalking", true);
                                    transform.position += transform.right * speedy * Time.deltaTime;
                                    if (speedy <= maxSpeed)
                                        speedy += 0.2f;
                                }
                            }

                            // Radius push after any touch or swipe movement, on top of the pushes
                            // inside MoveForward and MoveBackward.
                            if (transform.position.x > radius)
                                this.transform.position += new Vector3(-15.0f, 0, 0);
                            if (transform.position.z > radius)
                                this.transform.position += new Vector3(0, 0, -15.0f);

                            if (transform.position.x < -radius)
                                this.transform.position += new Vector3(15.0f, 0, 0);
                            if (transform.position.z < -radius)
                                this.transform.position += new Vector3(0, 0, 15.0f);
                        }
                        else
                        {
                            // Idle path: walking stays on while a movement key is held; otherwise
                            // speedy resets to 0 only when both left-stick axes read exactly 0.
                            if (Input.GetKey(KeyCode.Space) || Input.GetKey(KeyCode.Comma) || Input.GetKey(KeyCode.Period) || Input.GetKey(KeyCode.Delete) || Input.GetKey(KeyCode.Backspace))
                            {
                                animator.SetBool("IsWalking", true);
                            }
                            else
                            {
                                if (myDevice.LeftStickY.Value == 0 && myDevice.LeftStickX.Value == 0)
                                {
                                    animator.SetBool("IsWalking", false);
                                    speedy = 0;
                                }
                                else
                                    animator.SetBool("IsWalking", true);

                            }if (Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.DownArrow)) 
                            {
                                animator.SetBool("IsWalking", true);
                            }
                            else if (myDevice.RightStickY.Value == 0)
                            {
                                // Vertical speed resets only when neither up nor down arrow is
                                // held and right-stick Y is exactly 0, so the next climb starts
                                // from zero.
                                updownspeed = 0;
                            }

                            // Any gamepad button acts as push-to-talk and mutes local playback.
                            if (myDevice != null && myDevice.AnyButtonIsPressed)
                            {
                                AudioListener.volume = 0f;
                                myTransmitter.Transmit = true;
                            }
                            else
                            {
                                // On Android and iOS, transmission follows DetectHeadset.Detect():
                                // with a headset detected the player transmits and playback is
                                // muted; without one, transmission stops and volume returns to 1.
                                // Other platforms use either Shift key as push-to-talk.
                                if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
                                {
                                    if (!DetectHeadset.Detect())
                                    {
                                        myTransmitter.Transmit = false;
                                        AudioListener.volume = 1f;
                                    }
                                    else
                                    {
                                        myTransmitter.Transmit = true;
                                        AudioListener.volume = 0f;
                                    }

                                }
                                else if (Input.GetKey (KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift)) 
                                {
                                    myTransmitter.Transmit = true;
                                    AudioListener.volume = 0f;
                                }
                                else
                                {
                                    myTransmitter.Transmit = false;
                                    AudioListener.volume = 1f;
                                }
                                holder = 0;
                            }
                        }
                }

            }
        }

        /// <summary>
        /// Sorts the first touch into swipeDirection. Began records the start point and each Moved
        /// phase compares the current point to it, so the direction reflects the whole drag so far.
        /// With no touches it clears to Swipe.None; Stationary and Ended phases keep the previous
        /// value.
        /// </summary>
        public void DetectSwipe()
        {

            if (UnityEngine.Input.touches.Length > 0)
            {
                Touch t = Input.GetTouch(0);
                if (t.phase == TouchPhase.Began)
                {
                    firstPressPos = new Vector2(t.position.x, t.position.y);
                }

                if (t.phase == TouchPhase.Moved)
                {
                    secondPressPos = new Vector2(t.position.x, t.position.y);

                    currentSwipe = new Vector3(secondPressPos.x - firstPressPos.x, secondPressPos.y - firstPressPos.y);
                    // A 30 by 40 pixel drag is exactly 50 long and passes the default threshold; a
                    // 30 by 30 drag, about 42, does not.
                    if (currentSwipe.magnitude < minSwipeLength)
                    {
                        swipeDirection = Swipe.None;
                        return;
                    }
                    // After normalizing, each direction needs its axis sign and the other
                    // component strictly inside ±0.5. A drag of (10, 100) gives about (0.10, 0.99)
                    // and is Up; a 45-degree drag near (0.71, 0.71) fits no case and keeps the
                    // previous swipeDirection.
                    currentSwipe.Normalize();

                    if (currentSwipe.y > 0 && currentSwipe.x > -0.5f && currentSwipe.x < 0.5f)
                    {
                        swipeDirection = Swipe.Up;
                    }
                    else if (currentSwipe.y < 0 && currentSwipe.x > -0.5f && currentSwipe.x < 0.5f)
                    {
                        MoveBackward();
                        swipeDirection = Swipe.Down;
                    }
                    else if (currentSwipe.x < 0 && currentSwipe.y > -0.5f && currentSwipe.y < 0.5f)
                    {
                        swipeDirection = Swipe.Left;
                    }
                    else if (currentSwipe.x > 0 && currentSwipe.y > -0.5f && currentSwipe.y < 0.5f)
                    {
                        swipeDirection = Swipe.Right;
                    }
                }
            }
            else
            {
                swipeDirection = Swipe.None;
            }
        }

        /// <summary>
        /// Moves along the local up axis at updownspeed and ramps it by 0.2 while at or below
        /// maxUDSpeed. Below y = 5 the speed is set to 3 after the step, so the next vertical step
        /// near the floor is slow.
        /// </summary>
        public void MoveUp()
        {

            transform.position += transform.up * updownspeed * Time.deltaTime;
            if (updownspeed <= maxUDSpeed)
                updownspeed += 0.2f;

            if (transform.position.y < 5f)
                updownspeed = 3f;
        }

        /// <summary>
        /// MoveUp with the direction reversed; the low-altitude clamp to 3 still applies while
        /// descending.
        /// </summary>
        public void MoveDown()
        {
            transform.position += transform.up * -updownspeed * Time.deltaTime;
            if (updownspeed <= maxUDSpeed)
                updownspeed += 0.2f;

            if (transform.position.y < 5f)
                updownspeed = 3f;
        }

        /// <summary>
        /// Moves along the local forward axis unless the Pickup component reports sphereEntered;
        /// the ±radius push runs either way. A Pickup component on this object is required.
        /// </summary>
        public void MoveForward()
        {
            if (!this.GetComponent<Pickup>().sphereEntered)
            {
                transform.position += transform.forward * speedy * Time.deltaTime;
                if (speedy <= maxSpeed)
                    speedy += 0.2f;

                // Below y = 5 speed is forced to 6 after each step, so forward movement near the
                // floor does not ramp past that.
                if (transform.position.y < 5f)
                    speedy = 6f;
            }

            if (transform.position.x > radius)
                this.transform.position += new Vector3(-15.0f, 0, 0);
            if (transform.position.z > radius)
                this.transform.position += new Vector3(0, 0, -15.0f);

            if (transform.position.x < -radius)
                this.transform.position += new Vector3(15.0f, 0, 0);
            if (transform.position.z < -radius)
                this.transform.position += new Vector3(0, 0, 15.0f);
        }

        /// <summary>
        /// Backward counterpart of MoveForward without the sphereEntered check, so it also moves
        /// when that flag is set.
        /// </summary>
        public void MoveBackward()
        {
            transform.position += transform.forward * -speedy * Time.deltaTime;
            if (speedy <= maxSpeed)
                speedy += 0.2f;

            if (transform.position.y < 5f)
                speedy = 6f;

            if (transform.position.x > radius)
                this.transform.position += new Vector3(-15.0f, 0, 0);
            if (transform.position.z > radius)
                this.transform.position += new Vector3(0, 0, -15.0f);

            if (transform.position.x < -radius)
                this.transform.position += new Vector3(15.0f, 0, 0);
            if (transform.position.z < -radius)
                this.transform.position += new Vector3(0, 0, 15.0f);
        }


        /// <summary>
        /// Only Owner or Editor room permission may capture. Builds local and upload folders from
        /// the room ID and settings, picks a random capture name, hides the DropDownOptions panel,
        /// requests the screenshot and starts updateThumb1 to finish the work.
        /// </summary>
        public void TakeScreen()
        {
            if(PlayerPrefs.GetString(LoginSystem.Settings.roomPermission) == "Owner" || PlayerPrefs.GetString(LoginSystem.Settings.roomPermission) == "Editor")
            {
                string fileLocal = LoginSystem.Settings.propsLocal + PlayerPrefs.GetInt(LoginSystem.Settings.roomID) + "/" + LoginSystem.Settings.photosLocal + "/" + LoginSystem.Settings.thumbNailDirectoryName;
                // Random.Range with ints excludes the upper bound, so the suffix runs from 0 to
                // 9999998 and two captures can pick the same name.
                string filename = "capture" + UnityEngine.Random.Range(0, 9999999).ToString();
                string uploadLocation = LoginSystem.Settings.uploadLocation + PlayerPrefs.GetInt(LoginSystem.Settings.roomID) + "/" + LoginSystem.Settings.photosLocal + "/" + LoginSystem.Settings.thumbNailDirectoryName;

                if (!Directory.Exists(fileLocal))
                {
                    Directory.CreateDirectory(fileLocal);
                }

                string localLocation;
                // The capture path differs by platform: other platforms get the full folder path,
                // iOS a bare file name, and Android a relative path prefixed with
                // persistentDataPath after the capture.
                if (Application.platform != RuntimePlatform.Android)
                {
                    localLocation = fileLocal + filename + ".png";
                    if (Application.platform == RuntimePlatform.IPhonePlayer)
                    {
                        // On iOS the file lands under persistentDataPath, where updateThumb1 looks
                        // for it before moving it into the room's photo folder.
                        localLocation = filename + ".png";
                    }
                }
                else
                {
                    Debug.Log("MEEMOOO");
                    localLocation = "/Library/Caches/" + PlayerPrefs.GetInt(LoginSystem.Settings.roomID) + "/" + LoginSystem.Settings.photosLocal + "/" + LoginSystem.Settings.thumbNailDirectoryName + filename + ".png";
                    Debug.Log(localLocation);
                }

                UI = FindObjectOfType<DropDownOptions>();
                Debug.Log("MEEMOOO");
                // Hidden before the capture so the panel is not in the screenshot; updateThumb1
                // shows it again once the file exists.
                UI.gameObject.SetActive(false);
                // CaptureScreenshot writes the file later rather than before returning, which is
                // why the coroutine polls for it.
                Application.CaptureScreenshot(localLocation);
                if(Application.platform == RuntimePlatform.Android)
                {
                    localLocation = Application.persistentDataPath + localLocation;
                }

                check = false;
                Debug.Log("checking:  " + localLocation);

                // Passes the capture's file name from UIRoom.GetFileName, the remote target path
                // and the local path.
                StartCoroutine(this.updateThumb1(UIRoom.GetFileName(localLocation), uploadLocation + filename + ".png", localLocation));
            }
            
        }

        /// <summary>
        /// Waits each frame until the screenshot exists and is unlocked, shrinks it with
        /// UIRoom.ReduceFiles, uploads the result through ftpClient, then posts the capture name
        /// and room ID to the address built from serverAddress and Settings.updateThumb1, logging
        /// whether the reply contains true.
        /// </summary>
        public IEnumerator updateThumb1(string thumb1File, string uploadLocation, string localLocation)
        {
            // Sentinel text checked by the wait loop below; the ReduceFiles result replaces it.
            string thumbFileName = "empty";
            // iOS: the file is found under its bare name in persistentDataPath and moved into the
            // room's photo folder under Library/Caches before shrinking.
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                check = false;
                while (check == false)
                {
                    Debug.Log("Looking for " + Application.persistentDataPath + "/" + thumb1File);
                    check = File.Exists(Application.persistentDataPath + "/" + thumb1File);
                    yield return null;
                }

                // Moving or reading a file still being written would fail, so both branches wait
                // for the lock to clear first.
                while (FileLocked.IsFileLocked(Application.persistentDataPath + "/" + thumb1File))
                {
                    Debug.Log("Waiting for unlock of file");
                    yield return new WaitForEndOfFrame();
                }

                File.Move(Application.persistentDataPath + "/" + thumb1File, Application.persistentDataPath + "/Library/Caches/" + PlayerPrefs.GetInt(LoginSystem.Settings.roomID) + "/" + LoginSystem.Settings.photosLocal + "/" + thumb1File);
                // Its return value is the path uploaded later.
                thumbFileName = UIRoom.ReduceFiles(Application.persistentDataPath + "/Library/Caches/" + PlayerPrefs.GetInt(LoginSystem.Settings.roomID) + "/" + LoginSystem.Settings.photosLocal + "/" + thumb1File, 1024, 2048, true);
            }
            else
            {
                check = false;
                while (check == false)
                {
                    Debug.Log("Looking for " + localLocation);
                    check = File.Exists(localLocation);
                    yield return null;
                }
                // Here the panel returns as soon as the file exists, before the unlock wait; on
                // iOS it is shown only in the block below.
                UI.gameObject.SetActive(true);
                while (FileLocked.IsFileLocked(localLocation))
                {
                    Debug.Log("Waiting for unlock of file");
                    yield return new WaitForEndOfFrame();
                }
                thumbFileName = UIRoom.ReduceFiles(localLocation, 1024, 2048, true);
            }

            // thumbFileName is set only before this loop, so it passes at once for any ReduceFiles
            // result other than the sentinel.
            while (thumbFileName == "empty")
            {
                Debug.Log("Waiting for Reduce File" + localLocation);
                yield return new WaitForEndOfFrame();
            }
            
            // check is shared; it is true after either poll loop unless TakeScreen cleared it in
            // the meantime.
            if (check)
            {
                UI.gameObject.SetActive(true);
                Debug.Log("File Made it" + localLocation);

                // The upload waits until the shrunk file is unlocked, so the server is only told
                // about a thumbnail that was sent.
                while (FileLocked.IsFileLocked(thumbFileName))
                {
                    yield return new WaitForEndOfFrame();
                }
                LoginSystem.Settings.ftpClient.upload(uploadLocation, thumbFileName, "Photos", PlayerPrefs.GetInt(LoginSystem.Settings.roomID).ToString(), "yes");

                Debug.Log("Upload complete to " + uploadLocation);
                LoginSystem.logger.LogInfo("[Login System] Trying to upload thumb1: " + thumb1File + "!");

                // The form sends thumb1File, the capture's name, not the shrunk file's path.
                WWWForm newForm = new WWWForm();

                newForm.AddField("thumbnailFilename", thumb1File);
                newForm.AddField("roomID", PlayerPrefs.GetInt(LoginSystem.Settings.roomID));

                WWW w = new WWW(LoginSystem.Settings.serverAddress + "/" + LoginSystem.Settings.updateThumb1, newForm);

                while (!w.isDone)
                {
                    yield return new WaitForEndOfFrame();
                }

                if (w.error != null)
                {
                    Debug.LogError(w.error);
                }

                // Success is any reply text containing true; an error is logged and the text is
                // still checked afterwards.
                bool res = w.text.Contains("true");

                if (res)
                {
                    LoginSystem.logger.LogInfo(" File updated successfully!");
                }
                else
                {
                    LoginSystem.logger.LogInfo("File Failed to update password. Result: " + w.text);
                }
                w.Dispose();
            }
        }
    }
}
