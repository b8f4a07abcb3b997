/*
 * Renders one skater. Start recolors the sprites with the team's three colors plus a random hair
 * color. SetViewData copies a view model's facing, state, puck possession, stamina, selection and
 * aim into fields and UI. Update turns those fields into sprite flipping, depth sorting, puck
 * placement and animator parameters every frame. The nested PlayerRumble vibrates the selecting
 * player's joysticks in proportion to shot charge. Check and PlayEmote react to hit results and
 * emote text.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using HockeyModules.DataModel;
using HockeyModules.ClientApi;
using HockeyModules.ClientApi.CacheObjects;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public class HockeyPlayerView : MonoBehaviour {
    public float LineLength;

    public int Number;
    public TextMesh SelectedText;
    public SpriteRenderer PuckGraphic;
    public GameObject PuckArrow;
    public SpriteRenderer[] Sprites;
    Animator m_Animator;
    public StaminaView m_StaminView;
    public Image AimCircle;
    public Image AimCircleBackground;
    public GameObject Shadow;
    public TargetIndicator TargetIndicator;
    public ColorSwapDemo ColorSwap;
    public Animator StaminaAnimator;

    public SpriteRenderer Colors;
    public SpriteRenderer Lines;

    public GameObject SpeechBubble;
    public TextMesh SpeechText;

    Rigidbody2D m_Rigidbody;

    /// <summary>
    /// Puck's authored local position, cached in Awake; Update mirrors its x to match the sprite
    /// flip.
    /// </summary>
    Vector2 m_PuckPos;

    public ETeam Team;
    public string Name;
    Facing m_Facing;
    Vector2 FacingDir;
    EPlayerState State;

    PlayerRumble m_RumbleManager = new PlayerRumble();

    void Awake()
    {
        m_PuckPos = PuckGraphic.transform.localPosition;
        m_Rigidbody = GetComponent<Rigidbody2D>();
        m_Animator = GetComponent<Animator>();
    }

    void Start() {
        ColorSwap.SwapColors(new List<Color> {
            ClientApi.Cache.Teams[Team].PrimaryColor.ToUnityColor(),
            ClientApi.Cache.Teams[Team].SecondaryColor.ToUnityColor(),
            ClientApi.Cache.Teams[Team].TertiaryColor.ToUnityColor()
        });

        // A per-instance random hair color, with hue between 10/255 and 20/255, saturation between
        // 100/255 and 1, and value between 20/255 and 200/255.
        var hairColor = Random.ColorHSV(10 / 255f, 20 / 255f, 100 / 255f, 1, 20 / 255f, 200 / 255f);
        ColorSwap.SwapColors(new List<Color>() { hairColor }, new List<SwapIndex>{SwapIndex.Hair});

        SelectedText.text = Name;
    }

    /// <summary>
    /// Returns empty when nobody selects this player and it lacks the puck. With AI off, it returns
    /// the selecting player's name, or empty if only the puck is held. With AI on, it abbreviates
    /// this view's own Name, e.g. "First Last" becomes "F. Last". That requires Name to have at
    /// least two space-separated parts with a non-empty first part.
    /// </summary>
    string GetName(Player player, bool hasPuck) {
        if (player != null || hasPuck) {
            if (!ClientApi.Cache.AIEnabled) {
                return player != null ? player.Name : string.Empty;
            } else {
                var parts = Name.Split(' ');
                return parts[0][0] + ". " + parts[1];
            }
        }
        return string.Empty;
    }

    void Update() {
        if (ClientApi.Cache == null || ClientApi.Cache.GameState == null)
            return;

        // For a facing vector (x, y), the cross product with up has z equal to x. Sprites flip
        // when facing right, and keep their previous flip when facing is exactly vertical.
        var z = Vector3.Cross(FacingDir, Vector2.up).z;
        if (z != 0f) {
            for (int i = 0; i < Sprites.Length; i++) {
                Sprites[i].flipX = z > 0f;
            }
        }

        // Players lower on screen get higher sorting orders and draw in front: y = 15 gives
        // 2·Number, and y = 14 gives 100 + 2·Number. The +1 steps keep lines above colors and the
        // puck above lines.
        Colors.sortingOrder = (int)(-100f * (transform.position.y - 15f) + Number * 2);
        Lines.sortingOrder = Colors.sortingOrder + 1;
        PuckGraphic.sortingOrder = Lines.sortingOrder + 1;

        // With a cached x of 0.3, the puck sits at -0.3 when unflipped and at 0.3 when flipped.
        var multiplier = Sprites[0].flipX ? -1 : 1;
        PuckGraphic.transform.localPosition = new Vector2(-m_PuckPos.x * multiplier, m_PuckPos.y);

        // Vector2.Angle is unsigned (0 to 180°), so left and right facings map to the same value.
        // Only NorthEast (up to 45°), East (below 135°) and SouthEast are ever assigned here.
        var degrees = Vector2.Angle(FacingDir, Vector2.up);
        if (degrees <= 45f) {
            m_Facing = Facing.NorthEast;
        } else if (degrees < 135f) {
            m_Facing = Facing.East;
        } else {
            m_Facing = Facing.SouthEast;
        }
        m_Animator.SetInteger("facing", (int)m_Facing);
        m_Animator.SetBool("shooting", State == EPlayerState.Shooting);
        m_Animator.SetBool("fallen", State == EPlayerState.Falling);
        // Celebrate only during the Goal state, and only if the most recent goal's scorer is on
        // this player's team.
        m_Animator.SetBool("celebrate", ClientApi.Cache.GameState.GameState == EGameState.Goal && IsLastScorer());
    }

    bool IsLastScorer() {
        var lastGoal = ClientApi.Cache.Goals.LastOrDefault();
        return lastGoal != null && lastGoal.Scorer.Team == Team;
    }

    public Vector2 Velocity {
        get {
            return m_Rigidbody.velocity;
        }
        set {
            m_Rigidbody.velocity = value;
        }
    }

    public Rigidbody2D RigidBody {
        get {
            return m_Rigidbody;
        }
    }

    public void SetViewData(HockeyPlayerViewModel model) {
        FacingDir = model.Facing.ToUnityVector();
        State = model.State;
        PuckGraphic.gameObject.SetActive(model.HasPuck);
        PuckArrow.SetActive(model.HasPuck);

        // Stamina is divided by 100, so 75 becomes 0.75; it is forced to 0 while falling.
        var stamina = State == EPlayerState.Falling ? 0 : model.Stamina / 100f;

        m_StaminView.SetStamina(stamina);

        // The animator speed is the velocity magnitude over 10, e.g. 25 gives 2.5.
        m_Animator.SetFloat("speed", (float)model.Velocity.Magnitude / 10f);

        Player selectedPlayer = null;
        // A SelectedBy below 1 means no one controls this player. An id not found in the cache
        // logs a warning, leaves the selection visuals as they were, and leaves selectedPlayer
        // null.
        if (model.SelectedBy < 1) {
            SetSelected(false, null, model.Charge);
        } else if (ClientApi.Cache.Players.TryGetValue(model.SelectedBy, out selectedPlayer)) {
            var isKeyboard = ClientApi.Cache.Inputs.ContainsKey(model.SelectedBy) && ClientApi.Cache.Inputs[model.SelectedBy] is Client.KeyboardGamePad;
            var dir = model.ShotDirection;
            SetAimArrow(dir, model.Charge, model.ShotVariance);
            SetSelected(true, selectedPlayer, model.Charge);
        } else {
            Debug.LogWarning("Could not find player with Id " + model.SelectedBy);
        }

        // Called on every view update, so vibration also stops when the selection clears or the
        // charge drops to zero.
        m_RumbleManager.SetRumble(model.SelectedBy, model.Charge);

        SelectedText.text = GetName(selectedPlayer, model.HasPuck);
    }

    /// <summary>
    /// Remembers the last Rewired player it drove and whether it is vibrating, so that stop calls
    /// are only sent after vibration was started.
    /// </summary>
    class PlayerRumble
    {
        bool m_IsRumbling;

        Rewired.Player m_RewiredPlayer;

        public PlayerRumble()
        {
        }

        public void SetRumble(int selectedBy, float charge)
        {
            if (selectedBy < 1)
            {
                if (m_RewiredPlayer != null && m_IsRumbling == true)
                {
                    foreach (var controller in m_RewiredPlayer.controllers.Joysticks)
                    {
                        controller.StopVibration();
                    }
                    m_IsRumbling = false;
                }

                m_RewiredPlayer = null;

                return;
            }

            // A result of -1 means no controller is mapped; the method returns and keeps its
            // previous player and rumble state.
            var controllerId = TeamSelectController.GetControllerIdFromPlayerId(selectedBy);
            if (controllerId == -1)
            {
                return;
            }

            m_RewiredPlayer = Rewired.ReInput.players.GetPlayer(controllerId);
            if (charge > 0)
            {
                m_IsRumbling = true;
                foreach (var controller in m_RewiredPlayer.controllers.Joysticks)
                {
                    if (controller.supportsVibration == false)
                    {
                        continue;
                    }
                    if (controller.vibrationMotorCount > 0)
                    {
                        // Strength is charge times ClientSettings.Rumble, e.g. 0.5 × 0.8 = 0.4.
                        // Motors 0 and 1 are set only if they exist, and joysticks without
                        // vibration are skipped.
                        controller.SetVibration(0, charge * ClientSettings.Rumble);
                    }
                    if (controller.vibrationMotorCount > 1)
                    {
                        controller.SetVibration(1, charge * ClientSettings.Rumble);
                    }
                }
            }
            else if (m_IsRumbling)
            {
                foreach (var controller in m_RewiredPlayer.controllers.Joysticks)
                {
                    controller.StopVibration();
                }
                
                m_IsRumbling = false;
            }
        }
    }

    /// <summary>
    /// The integer values are what the animator's "facing" parameter receives.
    /// </summary>
    enum Facing
    {
        North = 0,
        NorthEast = 1,
        East = 2,
        SouthEast = 3,
        South = 4
    }

    /// <summary>
    /// A Stamina result plays the out-of-stamina animation on the stamina animator; every other
    /// result triggers the hit animation.
    /// </summary>
    public void Check(EHitResult result) {
        if (result != EHitResult.Stamina)
        {
            m_Animator.SetTrigger("hitting");
        }
        else
        {
            StaminaAnimator.SetTrigger("OutOfStamina");
        }
    }

    public void PlayEmote(string emote)
    {
        StopCoroutine("PlayEmoteCo");
        StartCoroutine(PlayEmoteCo(emote));
    }

    /// <summary>
    /// If a bubble is already showing, the new emote is dropped; otherwise the text shows for 2
    /// seconds and then hides.
    /// </summary>
    IEnumerator PlayEmoteCo(string emote)
    {
        if(SpeechBubble.activeSelf)
        {
            yield break;
        }

        SpeechBubble.SetActive(true);
        SpeechText.text = emote;
        yield return new WaitForSeconds(2f);
        SpeechBubble.SetActive(false);
    }

    void OnDestroy()
    {
        SpeechBubble.SetActive(false);
    }

    /// <summary>
    /// When selected, the aim circles turn on and the shadow turns off. The target indicator is
    /// only touched when its icon image is assigned.
    /// </summary>
    void SetSelected(bool selected, Player player, float charge) {
        AimCircleBackground.gameObject.SetActive(selected);
        Shadow.SetActive(!selected);
        AimCircle.gameObject.SetActive(selected);

        if(TargetIndicator.IconImage != null)
        {
            TargetIndicator.isOn = selected;
        }

        if (selected) {
            var color = ViewSettings.Instance.GetPlayerColor(player.ColorId);

            if (TargetIndicator.IconImage != null)
            {
                // Color is a struct, so the icon gets full alpha before the copies below are faded
                // to 0.6 and 0.4.
                TargetIndicator.IconImage.color = color;
            }

            color.a = 0.6f;
            AimCircle.color = color;

            color.a = 0.4f;
            AimCircleBackground.color = color;
        } else {
            if (TargetIndicator.IconImage != null)
            {
                TargetIndicator.IconImage.color = Color.white;
            }
        }
    }

    void SetAimArrow(Vector dir, float charge, float variance) {
        // A zero direction cannot be normalized, so the previous fill and rotation are kept.
        if (dir.Magnitude == 0) {
            return;
        }

        dir = dir.Normalize();

        // Variance in degrees on each side becomes a fraction of a full circle for fillAmount,
        // e.g. 18 gives 36/360 = 0.1. The floor of 0.025 keeps the arc at least 9° wide.
        var arcWidth = Mathf.Max(.025f, (variance * 2) / 360f);

        AimCircle.fillAmount = charge > 0 ? arcWidth : 0;
        // set arc angle
        AimCircle.transform.localRotation = Quaternion.FromToRotation(Vector3.down, Quaternion.Euler(0, 0, -arcWidth / 2f * 360f) * dir.ToUnityVector3());
    }
}
