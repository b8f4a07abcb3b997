/*
 * Sets a goalie's facing and team colors from its model, then drives the animator's "save" flag
 * from each view update. SetModel must run before SetViewData, because SetModel is where the
 * Animator is fetched.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using HockeyModules.DataModel;
using HockeyModules.ClientApi;
using HockeyModules.ClientApi.CacheObjects;

public class GoalieView : MonoBehaviour {
    public SpriteRenderer[] Sprites;
    public ColorSwapDemo ColorSwap;

    public Slider Stamina;

    Animator m_Animator;

    public void SetModel(Goalie model) {
        for (int i = 0; i < Sprites.Length; i++) {
            // Away-team goalies are mirrored horizontally; home goalies are explicitly unflipped.
            Sprites[i].flipX = model.Team == ETeam.Away;
        }

        ColorSwap.SwapColors(new List<Color> {
            ClientApi.Cache.Teams[model.Team].PrimaryColor.ToUnityColor(),
            ClientApi.Cache.Teams[model.Team].SecondaryColor.ToUnityColor(),
            ClientApi.Cache.Teams[model.Team].TertiaryColor.ToUnityColor()
        });

        m_Animator = GetComponent<Animator>();
    }

    public void SetViewData(GoalieViewModel model) {
        m_Animator.SetBool("save", model.State == EGoalieState.Save);
    }
}
