/*
 * Poses a referee sprite through a small state machine each frame. When the game enters Faceoff,
 * it shows the sprite in the Normal pose and switches to Up after 2 seconds. The
 * ClientApi.OnFaceoff event forces Down and records the time. Down holds until 1 second has passed
 * and the game has left Faceoff, then it hides the sprite and resets the timestamps. Start
 * subscribes to the event and OnDestroy unsubscribes.
 */
using HockeyModules.ClientApi;
using System;
using UnityEngine;

public class RefereeView : MonoBehaviour
{
    public GameObject SpriteRoot;
    public GameObject RefUp;
    public GameObject RefDown;
    public GameObject RefNormal;

    /// <summary>
    /// MaxValue marks an unset time. m_StartFaceoffTime plus its duration is only evaluated in
    /// Normal, after it has been set.
    /// </summary>
    DateTime m_StartFaceoffTime = DateTime.MaxValue;
    TimeSpan m_NormalDuration = TimeSpan.FromSeconds(2);
    DateTime m_StartFadeTime = DateTime.MaxValue;
    TimeSpan m_FadeDuration = TimeSpan.FromSeconds(1);

    EState m_State = EState.None;
    
    void Start ()
    {
        ClientApi.OnFaceoff += OnFaceoff;
    }
	
	void Update ()
	{
        if (ClientApi.Cache == null || ClientApi.Cache.GameState == null)
        {
            return;
        }

        switch(m_State)
        {
            case EState.None:
                {
                    if (ClientApi.Cache.GameState.GameState == HockeyModules.DataModel.EGameState.Faceoff)
                    {
                        SpriteRoot.SetActive(true);

                        m_StartFaceoffTime = DateTime.UtcNow;
                        m_State = EState.Normal;
                    }

                    break;
                }
            case EState.Normal:
                {
                    if(DateTime.UtcNow >= m_StartFaceoffTime + m_NormalDuration)
                    {
                        m_State = EState.Up;
                    }

                    break;
                }
            case EState.Up:
                {
                    break;
                }
            case EState.Down:
                {
                    // Both conditions are required, so a faceoff that is still running keeps the
                    // referee down.
                    if (DateTime.UtcNow > m_StartFadeTime + m_FadeDuration && ClientApi.Cache.GameState.GameState != HockeyModules.DataModel.EGameState.Faceoff)
                    {
                        m_State = EState.None;
                        SpriteRoot.SetActive(false);
                        m_StartFaceoffTime = DateTime.MaxValue;
                        m_StartFadeTime = DateTime.MaxValue;
                    }
                    break;
                }
        }

        SetViewState(m_State);
	}

    void OnDestroy()
    {
        ClientApi.OnFaceoff -= OnFaceoff;
    }

    void OnFaceoff()
    {
        // Jumps to Down from whatever state is current.
        m_State = EState.Down;
        m_StartFadeTime = DateTime.UtcNow;
    }

    /// <summary>
    /// Hides every pose and then shows only the one matching the state; Up, Down and Normal each
    /// have a pose, and None shows none.
    /// </summary>
    void SetViewState(EState state)
    {
        RefUp.SetActive(false);
        RefDown.SetActive(false);
        RefNormal.SetActive(false);
        
        switch(state)
        {
            case EState.Down:
                RefDown.SetActive(true);
            break;
            case EState.Normal:
                RefNormal.SetActive(true);
            break;
            case EState.Up:
                RefUp.SetActive(true);
            break;
        }
    }

    enum EState
    {
        Up,
        Down,
        Normal,
        None
    }
}
