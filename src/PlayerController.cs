/*
 * Drives one boxer in a two-player fight. Keyboard, joystick or a random robot loop set a move
 * direction and a punch flag, and a timed coroutine feeds these flags into an animation state
 * machine whose frame picks the sprite and the offsets that collider parts slide toward. Events
 * from the shared event manager start and stop the fight, report hits against this player and
 * settle the winner, while a punching glove's collision raises the opponent's hit event. Reset
 * depends on the rigidbody and transition manager created in Start. The punching, block and hit
 * flags stay set until the frame timer has passed them on once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class PlayerController : MonoBehaviour
{
    [Tooltip("TRUE for Player ONE (left), FALSE for Player TWO (right)")] public bool playerOne;
    public Joystick joystick;
    public float speed = 2f;
    [Tooltip("all frames of player, animation sprites")] public Sprite[] allFrames;
    public float frameDelay = .1f;
    [Tooltip("opponent")] public Transform otherPlayer;
    public AudioClip[] hitBodySounds;
    public AudioClip hitHeadSound;
    public AudioClip[] groanSounds;

    /// <summary>
    /// +1 faces right with z rotation 0, -1 faces left with rotation 180; CheckOpponentPosition
    /// flips it.
    /// </summary>
    private int playerDirection;
    private Rigidbody2D rb;
    private PlayerAnim.TransitionManager transitionManager;
    /// <summary>
    /// fight is set by FightStart and cleared by RoundEnd; idle marks that a nonzero velocity was
    /// applied, so FixedUpdate zeroes the velocity only once after movement stops.
    /// </summary>
    private bool fight, idle, punching, block, hit, ko, won;
    private Vector2 moveDirection;
    /// <summary>
    /// Chosen from the opponent's vertical position and decides whether a pending punch goes to the
    /// right or left slot of the transition manager.
    /// </summary>
    private PrefferedPunchGlove prefferedPunchGlove;

    private enum PrefferedPunchGlove
    {
        LeftGlove,
        RightGlove
    }

    private bool robot;
    private Players.Player playerCfg;

    /// <summary>
    /// Captured in Start and restored by Reset at every round end.
    /// </summary>
    private Vector3 initialPosition;
    private Quaternion initialRotation;

    private Transform rightGloveTransform;
    private Transform leftGloveTransform;

    private void OnEnable()
    {
        BaseEventManager<GameEvent>.StartListening(GameEvent.FightStart, OnEventFightStart);
        BaseEventManager<GameEvent>.StartListening(GameEvent.RoundEnd, OnEventRoundEnd);

        // Subscriptions depend on playerOne, so this player hears only hits against itself;
        // OnDisable uses the same choices so each handler is removed from the event it was added
        // to.
        BaseEventManager<GameEvent>.StartListening(playerOne ? GameEvent.PlayerOneGetHeadHit : GameEvent.PlayerTwoGetHeadHit, OnEventPlayerGetHeadHit);
        BaseEventManager<GameEvent>.StartListening(playerOne ? GameEvent.PlayerOneGetBodyHit : GameEvent.PlayerTwoGetBodyHit, OnEventPlayerGetBodyHit);

        BaseEventManager<GameEvent>.StartListening(playerOne ? GameEvent.PlayerOneWon : GameEvent.PlayerTwoWon, OnEventPlayerWon);
        // The opponent's win triggers OnEventPlayerLost, which deactivates this object.
        BaseEventManager<GameEvent>.StartListening(playerOne ? GameEvent.PlayerTwoWon : GameEvent.PlayerOneWon, OnEventPlayerLost);
        BaseEventManager<GameEvent>.StartListening(GameEvent.NoWinner, OnEventNoWinner);
    }

    private void OnDisable()
    {
        BaseEventManager<GameEvent>.StopListening(GameEvent.RoundEnd, OnEventRoundEnd);
        BaseEventManager<GameEvent>.StopListening(GameEvent.FightStart, OnEventFightStart);
        BaseEventManager<GameEvent>.StopListening(playerOne ? GameEvent.PlayerOneGetHeadHit : GameEvent.PlayerTwoGetHeadHit, OnEventPlayerGetHeadHit);
        BaseEventManager<GameEvent>.StopListening(playerOne ? GameEvent.PlayerOneGetBodyHit : GameEvent.PlayerTwoGetBodyHit, OnEventPlayerGetBodyHit);
        BaseEventManager<GameEvent>.StopListening(playerOne ? GameEvent.PlayerOneWon : GameEvent.PlayerTwoWon, OnEventPlayerWon);
        BaseEventManager<GameEvent>.StopListening(playerOne ? GameEvent.PlayerTwoWon : GameEvent.PlayerOneWon, OnEventPlayerLost);
        BaseEventManager<GameEvent>.StopListening(GameEvent.NoWinner, OnEventNoWinner);
    }

    private void Start()
    {
        initialPosition = transform.position;
        initialRotation = transform.rotation;

        // Per-player settings come from the Players singleton and decide tint, glove colour and
        // robot mode.
        playerCfg = playerOne ? Players.instance.GetPlayerOne() : Players.instance.GetPlayerTwo();
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();

        // Body sprite is tinted white for WhiteBlackShorts and black for any other character.
        if (playerCfg.character == Players.Characters.WhiteBlackShorts)
        {
            spriteRenderer.color = new Color32(255, 255, 255, 255);
        }
        else
        {
            spriteRenderer.color = new Color32(0, 0, 0, 255);
        }

        // Children are looked up by exact name; glove sprites and glove colliders are separate
        // children moved by different code.
        rightGloveTransform = this.gameObject.transform.Find("RightGlove");
        leftGloveTransform = this.gameObject.transform.Find("LeftGlove");

        rightGloveTransform.gameObject.GetComponent<SpriteRenderer>().color = playerCfg.glovesColor;
        leftGloveTransform.gameObject.GetComponent<SpriteRenderer>().color = playerCfg.glovesColor;

        robot = playerCfg.mode == Players.Mode.Robot;
        rb = GetComponent<Rigidbody2D>();

        idle = true;
        fight = false;
        playerDirection = playerOne ? 1 : -1;
        transform.rotation = Quaternion.Euler(0, 0, playerDirection > 0 ? 0 : 180);

        prefferedPunchGlove = PrefferedPunchGlove.RightGlove;
        transitionManager = new PlayerAnim.TransitionManager();

        colliderHeadTransform = this.gameObject.transform.Find("ColliderHead");
        // Rest positions of the collider parts; per-frame x offsets are added to these, and prev
        // and new start equal so nothing moves at first.
        newHeadPosition = prevHeadPosition = headPosition = colliderHeadTransform.localPosition;

        colliderRightGloveTransform = this.gameObject.transform.Find("ColliderRightGlove");
        newRightGlovePostion = prevRightGlovePostion = rightGlovePostion = colliderRightGloveTransform.localPosition;

        colliderLeftGloveTransform = this.gameObject.transform.Find("ColliderLeftGlove");
        newLeftGlovePosition = prevLeftGlovePosition = leftGlovePosition = colliderLeftGloveTransform.localPosition;

        // Reset runs before the coroutines so the first frame and part positions are set before
        // any timer step.
        Reset();

        if (robot) StartCoroutine(Robot());
        // The frame timer runs for human and robot players alike, and regardless of whether a
        // fight is on.
        StartCoroutine(CurrentFrameChanger());
    }

    /// <summary>
    /// Each physics step reads input, applies the current animation frame, slides the collider
    /// parts, updates facing and then sets velocity.
    /// </summary>
    private void FixedUpdate()
    {
        if (!fight) return;
        if (won) return;

        if (!robot)
        {
            HandleKeybordForMove();
        }

        UpdateAnimFrame();

        UpdateBodyPartsPositions();

        CheckOpponentPosition();

        transform.rotation = Quaternion.Euler(0, 0, playerDirection > 0 ? 0 : 180);

        // Keyboard vectors are not normalized, so holding right and up at speed 2 gives velocity
        // (2, 2), about 2.83 units per second.
        if (moveDirection != Vector2.zero)
        {
            rb.velocity = moveDirection * speed;
            idle = true;
        }
        else
        {
            if (idle)
            {
                rb.velocity = Vector2.zero;
                idle = false;
            }
        }
    }

    /// <summary>
    /// A key is down only in the frame it was pressed, and a frame may have no FixedUpdate, so the
    /// punch keys are read here.
    /// </summary>
    private void Update()
    {
        // Robot players punch from the Robot coroutine instead.
        if (!fight || won || robot) return;

        if (playerOne)
        {
            HandleKeybordForPunchPlayerOne();
        }
        else
        {
            HandleKeybordForPunchPlayerTwo();
        }
    }

    /// <summary>
    /// Returns the player to its starting pose with a fresh animation state and snaps sprite and
    /// glove positions to that frame; it leaves fight unchanged.
    /// </summary>
    public void Reset()
    {
        transform.position = initialPosition;
        transform.rotation = initialRotation;
        rb.velocity = Vector2.zero;
        moveDirection = Vector2.zero;
        transitionManager.Init();
        won = false;

        UpdateAnimFrame();
        UpdateBodyPartsPositions();
    }

    /// <summary>
    /// Setting won makes FixedUpdate and Update return early, freezing input and animation updates
    /// for this player.
    /// </summary>
    public void Won()
    {
        won = true;
        idle = true;
    }

    /// <summary>
    /// Public punch entry that goes through the same guard as keyboard punches, so at most one
    /// punch is pending.
    /// </summary>
    public void OnPunch()
    {
        InternalPunch();
    }

    /// <summary>
    /// Every frameDelay seconds, advances the transition manager once, passing a pending punch in
    /// the preferred glove's slot only; the flags are then cleared so each press counts for one
    /// step, e.g. with frameDelay 0.1 two presses within the same 0.1 s give one punch.
    /// </summary>
    private IEnumerator CurrentFrameChanger()
    {
        while (true)
        {
            yield return new WaitForSeconds(frameDelay);
            if (prefferedPunchGlove == PrefferedPunchGlove.RightGlove)
            {
                transitionManager.Next(punching, false, hit, block);
            }
            else
            {
                transitionManager.Next(false, punching, hit, block);
            }

            if (punching) punching = false;
            if (block) block = false;
            if (hit) hit = false;
        }
    }

    private Transform colliderHeadTransform;
    private Transform colliderRightGloveTransform;
    private Transform colliderLeftGloveTransform;

    /// <summary>
    /// Only when the frame index changes: swaps the sprite, records current collider positions as
    /// the start of a slide, sets targets to rest position plus this frame's x offset, moves glove
    /// sprites straight to the target and stamps the slide start time. allFrames must hold every
    /// index GetFrame can return.
    /// </summary>
    void UpdateAnimFrame()
    {
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
        int transitionFrame = transitionManager.GetFrame();

        if (spriteRenderer.sprite != allFrames[transitionFrame])
        {
            spriteRenderer.sprite = allFrames[transitionFrame];

            prevHeadPosition = colliderHeadTransform.localPosition;
            prevRightGlovePostion = colliderRightGloveTransform.localPosition;
            prevLeftGlovePosition = colliderLeftGloveTransform.localPosition;

            newHeadPosition = new Vector2(headPosition.x + transitionManager.GetHeadXOffset(), headPosition.y);
            newRightGlovePostion = new Vector2(rightGlovePostion.x + transitionManager.GetRightGloveXOffset(), rightGlovePostion.y);
            newLeftGlovePosition = new Vector2(leftGlovePosition.x + transitionManager.GetLeftGloveXOffset(), leftGlovePosition.y);

            rightGloveTransform.localPosition = newRightGlovePostion;
            leftGloveTransform.localPosition = newLeftGlovePosition;

            positionStartTime = Time.time;
        }
    }

    private Vector3 headPosition;
    private Vector3 rightGlovePostion;
    private Vector3 leftGlovePosition;

    private Vector3 prevHeadPosition;
    private Vector3 prevRightGlovePostion;
    private Vector3 prevLeftGlovePosition;

    private Vector3 newHeadPosition;
    private Vector3 newRightGlovePostion;
    private Vector3 newLeftGlovePosition;

    /// <summary>
    /// Zero means no slide is running.
    /// </summary>
    private float positionStartTime;

    /// <summary>
    /// Slides collider parts from prev to new over one frameDelay: with frameDelay 0.1, 0.05 s
    /// after the frame change the fraction is 0.5 and each part sits halfway. The fraction is
    /// clamped to 1, after which the slide is marked finished.
    /// </summary>
    void UpdateBodyPartsPositions()
    {
        if (positionStartTime == 0) return;

        float positionFract = (Time.time - positionStartTime) / frameDelay;
        if (positionFract > 1) positionFract = 1;

        // Parts already at their target are left alone.
        if (colliderHeadTransform.localPosition != newHeadPosition)
        {
            colliderHeadTransform.localPosition = Vector3.Lerp(prevHeadPosition, newHeadPosition, positionFract);
        }

        if (colliderRightGloveTransform.localPosition != newRightGlovePostion)
        {
            colliderRightGloveTransform.localPosition =
                Vector3.Lerp(prevRightGlovePostion, newRightGlovePostion, positionFract);
        }

        if (colliderLeftGloveTransform.localPosition != newLeftGlovePosition)
        {
            colliderLeftGloveTransform.localPosition =
                Vector3.Lerp(prevLeftGlovePosition, newLeftGlovePosition, positionFract);
        }

        if (positionFract == 1) positionStartTime = 0;
    }

    /// <summary>
    /// All move sources pass through here; FixedUpdate turns the stored direction into velocity.
    /// </summary>
    void InternalMove(Vector2 value)
    {
        moveDirection = value;
    }

    /// <summary>
    /// The punch stays pending until CurrentFrameChanger consumes it, so repeated calls before then
    /// are ignored.
    /// </summary>
    void InternalPunch()
    {
        if (punching) return;
        punching = true;
    }

    /// <summary>
    /// otherCollider is this player's own collider and collider is the one it touched; a contact
    /// counts only when this player's own glove collider touches something while the transition
    /// manager reports a punch with that same glove, and all other contacts are ignored.
    /// </summary>
    void OnCollisionEnter2D(Collision2D collision)
    {
        var targetName = collision.collider.gameObject.name;
        var ownPartName = collision.otherCollider.gameObject.name;

        bool rightGlovePunch = ownPartName.Equals("ColliderRightGlove") && transitionManager.IsRightPunch();
        bool leftGlovePunch = ownPartName.Equals("ColliderLeftGlove") && transitionManager.IsLeftPunch();
        if (!rightGlovePunch && !leftGlovePunch)
        {
            return;
        }

        // block goes to the next animation step, and clearing positionStartTime stops the collider
        // slide so the glove stays where it landed.
        block = true;

        positionStartTime = 0;

        // A head hit also cancels any pending punch and raises the opponent's head-hit event,
        // which PlayersHitsController counts as a point; body hits only raise the body-hit event.
        if (targetName.Equals("ColliderHead"))
        {
            punching = false;
            BaseEventManager<GameEvent>.TriggerEvent(playerOne ? GameEvent.PlayerTwoGetHeadHit : GameEvent.PlayerOneGetHeadHit);
        }
        else
        {
            BaseEventManager<GameEvent>.TriggerEvent(playerOne ? GameEvent.PlayerTwoGetBodyHit : GameEvent.PlayerOneGetBodyHit);
        }
    }

    /// <summary>
    /// Takes the player out of physics simulation for shockTime seconds and clears the move
    /// direction, though keyboard input sets it again on the next FixedUpdate.
    /// </summary>
    IEnumerator GetHit()
    {
        rb.simulated = false;
        moveDirection = Vector2.zero;
        yield return new WaitForSeconds(GameConsts.shockTime);
        rb.simulated = true;
        yield return null;
    }

    /// <summary>
    /// Endless scripted loop of punch attempts at 0.1 s intervals mixed with random vertical moves,
    /// a step toward the opponent and a small random drift. Each loop bound is redrawn from
    /// Random.Range on every check, whose int upper limit is exclusive; Random.Range(2, 3) always
    /// gives 2.
    /// </summary>
    IEnumerator Robot()
    {
        while (true)
        {
            for (int i = 0; i < Random.Range(5, 10); i++)
            {
                yield return new WaitForSeconds(.1f);
                RobotPunch();
            }

            InternalMove(new Vector2(0, Random.Range(-1f, 1f)));

            for (int i = 0; i < Random.Range(2, 3); i++)
            {
                RobotPunch();
                yield return new WaitForSeconds(.1f);
            }

            RobotPunch();

            // Steps toward the opponent.
            InternalMove((otherPlayer.position - transform.position).normalized);

            RobotPunch();

            for (int i = 0; i < Random.Range(2, 5); i++)
            {
                yield return new WaitForSeconds(.1f);
                RobotPunch();
            }

            // Small random drift, each axis in -0.5 to 0.5.
            InternalMove(new Vector2(
                Random.Range(-.5f, .5f),
                Random.Range(-.5f, .5f)));

            RobotPunch();

            for (int i = 0; i < Random.Range(2, 10); i++)
            {
                yield return new WaitForSeconds(.1f);
                RobotPunch();
            }
        }
    }

    /// <summary>
    /// Punches only when the vertical gap is between 0.5 and 1.5 units inclusive, e.g. an opponent
    /// 1.0 above triggers a punch while one 0.3 above does not; horizontal distance is not checked.
    /// </summary>
    private void RobotPunch()
    {
        var diff = Math.Abs(otherPlayer.position.y - transform.position.y);
        if (0.5 <= diff && diff <= 1.5)
        {
            InternalPunch();
        }
    }

    /// <summary>
    /// Player one uses WASD and player two the arrow keys; with opposite keys held, the first
    /// checked wins, e.g. A over D and W over S. The joystick, if assigned, is used only when no
    /// movement key is held, and its Direction is passed on unchanged.
    /// </summary>
    private void HandleKeybordForMove()
    {
        Vector2 newMoveDirection = new Vector2();
        if (playerOne)
        {
            if (Input.GetKey(KeyCode.A))
            {
                newMoveDirection.x = -1f;
            }
            else if (Input.GetKey(KeyCode.D))
            {
                newMoveDirection.x = 1f;
            }

            if (Input.GetKey(KeyCode.W))
            {
                newMoveDirection.y = 1f;
            }
            else if (Input.GetKey(KeyCode.S))
            {
                newMoveDirection.y = -1f;
            }
        }
        else
        {
            if (Input.GetKey(KeyCode.LeftArrow))
            {
                newMoveDirection.x = -1f;
            }
            else if (Input.GetKey(KeyCode.RightArrow))
            {
                newMoveDirection.x = 1f;
            }

            if (Input.GetKey(KeyCode.UpArrow))
            {
                newMoveDirection.y = 1f;
            }
            else if (Input.GetKey(KeyCode.DownArrow))
            {
                newMoveDirection.y = -1f;
            }
        }

        if (joystick && newMoveDirection == Vector2.zero)
        {
            newMoveDirection = joystick.Direction;
        }

        InternalMove(newMoveDirection);
    }

    /// <summary>
    /// On WebGL only left Shift punches; elsewhere left Control or left Shift. GetKeyDown fires
    /// once per press, so holding the key does not repeat punches.
    /// </summary>
    private void HandleKeybordForPunchPlayerOne()
    {
        if (Application.platform == RuntimePlatform.WebGLPlayer)
        {
            if (Input.GetKeyDown(KeyCode.LeftShift))
            {
                InternalPunch();
            }
        }
        else
        {
            if (Input.GetKeyDown(KeyCode.LeftControl) || Input.GetKeyDown(KeyCode.LeftShift))
            {
                InternalPunch();
            }
        }
    }

    private void HandleKeybordForPunchPlayerTwo()
    {
        if (Application.platform == RuntimePlatform.WebGLPlayer)
        {
            if (Input.GetKeyDown(KeyCode.RightShift))
            {
                InternalPunch();
            }
        }
        else
        {
            if (Input.GetKeyDown(KeyCode.RightControl) || Input.GetKeyDown(KeyCode.RightShift))
            {
                InternalPunch();
            }
        }
    }

    /// <summary>
    /// Facing flips only when the opponent is more than 0.1 units behind, e.g. facing right with
    /// the opponent 0.05 behind keeps facing, 0.2 behind flips it. The preferred glove depends on
    /// whether the opponent is level or above, with the choice mirrored when facing left.
    /// </summary>
    private void CheckOpponentPosition()
    {
        if (playerDirection > 0)
        {
            if ((otherPlayer.position.x - this.transform.position.x) < -.1)
            {
                playerDirection = -1;
            }

            prefferedPunchGlove = otherPlayer.position.y >= this.transform.position.y ? PrefferedPunchGlove.LeftGlove : PrefferedPunchGlove.RightGlove;
        }
        else if (playerDirection < 0)
        {
            if ((this.transform.position.x - otherPlayer.position.x) < -.1)
            {
                playerDirection = 1;
            }

            prefferedPunchGlove = otherPlayer.position.y >= this.transform.position.y ? PrefferedPunchGlove.RightGlove : PrefferedPunchGlove.LeftGlove;
        }
    }

    /// <summary>
    /// Sets hit for the next animation step, starts the shock pause, and plays the head sound plus
    /// a random groan. Random.Range(0, n*5) % n gives an index from 0 to n-1, e.g. n = 3 draws 0 to
    /// 14 and maps it onto 0 to 2; the array must be non-empty, since n = 0 divides by zero.
    /// </summary>
    private void OnEventPlayerGetHeadHit()
    {
        hit = true;
        StartCoroutine(GetHit());

        GetComponent<AudioSource>().PlayOneShot(hitHeadSound);
        int idx = Random.Range(0, groanSounds.Length * 5) % groanSounds.Length;
        GetComponent<AudioSource>().PlayOneShot(groanSounds[idx]);
    }

    private void OnEventPlayerGetBodyHit()
    {
        int idx = Random.Range(0, hitBodySounds.Length * 5) % hitBodySounds.Length;
        GetComponent<AudioSource>().PlayOneShot(hitBodySounds[idx]);

    }

    private void OnEventFightStart()
    {
        fight = true;
    }

    /// <summary>
    /// Stops the fight and puts this player back at the starting pose.
    /// </summary>
    private void OnEventRoundEnd()
    {
        fight = false;
        Reset();
    }

    /// <summary>
    /// Freezes the winner and moves it to (0, -3.3) rotated 90 degrees.
    /// </summary>
    private void OnEventPlayerWon()
    {
        Won();
        transform.position = new Vector2(0, -3.3f);
        transform.rotation = Quaternion.Euler(0, 0, 90);
    }

    /// <summary>
    /// Deactivating runs OnDisable, which removes all of this player's event handlers.
    /// </summary>
    private void OnEventPlayerLost()
    {
        this.gameObject.SetActive(false);
    }

    private void OnEventNoWinner()
    {
    }
}
