/*
 * Once-per-battle perk that reveals hidden enemies. A cop with the skill targets himself. After
 * standing up and a radio animation, the camera zooms out and visits each enemy that is not
 * visible, arrested or dead, outlining it. The camera then returns to the cop and zooms back in
 * before the action finishes. The outlines stay until the next phase end, when a handler added
 * during execution clears them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TriangulationTacticsAction : TacticsAction
{
  private List<OutlineEffect> outlines = new List<OutlineEffect>();

  public override TacticsActions ActionType => TacticsActions.Triangulation;

  public override bool IsAvailable => this.target == this.Cop;

  public override bool IsActive => this.CopHasSkill && !this.battle.UsedTriangulation;

  /// <summary>
  /// Marked red once the battle's single use is spent; IsActive turns false at the same time.
  /// </summary>
  public override bool ShouldBeRed => this.battle.UsedTriangulation;

  public TriangulationTacticsAction(Cop cop, Battle battle)
    : base(cop, battle)
  {
  }

  protected override void OnExecute(Action callback)
  {
    // Removes outlines left from an earlier run before new ones are added.
    this.ClearOutlines();
    this.battle.UsedTriangulation = true;
    this.Cop.BeginExecutingAction(this.ActionType);
    TacticsCallOuts.Triangulation(this.Cop);
    this.StandUpIfNeeded((Vector3?) null, (Action) (() =>
    {
      VibrationManager.PlayVibration(VibrationTypes.PerkUsed, false);
      SoundEffectManager.PlaySound3D("TacticsPerkUsed", this.Cop.transform.position, 10f);
      UnitOverlayInfoManager.AddMarker((TacticsObject) this.Cop, OverlayMarkers.Triangulation);
      this.Cop.AnimationLibrary.DoRadio((Action) (() =>
      {
        this.SitDownIfNeeded((Action) (() => {}));
        this.battle.PhaseController.OnPhaseEnded += new Action(this.OnPhaseEnded);
        this.battle.CameraController.IsZoomedOut = true;
        this.ShowEnemy(0, (Action) (() => this.Finish(callback)));
      }));
    }));
  }

  /// <summary>
  /// Scans from index for the next hidden enemy. The camera move's callback resumes the scan at the
  /// following index, so enemies are shown one at a time. With none left, the camera returns to the
  /// cop.
  /// </summary>
  private void ShowEnemy(int index, Action callback)
  {
    Enemy hiddenEnemy = null;
    while (index < this.battle.PhaseController.EnemyPhase.UnitsCount)
    {
      Enemy unit = this.battle.PhaseController.EnemyPhase[index] as Enemy;
      if (!unit.IsVisible && !unit.IsArrested && !unit.IsDead)
      {
        hiddenEnemy = unit;
        break;
      }
      ++index;
    }
    if (hiddenEnemy != null)
    {
      this.outlines.Add(OutlineEffectManager.SetOutline(hiddenEnemy.gameObject, (GameObject) null, Enemy.OutlineColor, true));
      this.battle.CameraController.SetTarget(hiddenEnemy.transform, Vector2.zero, false, (Action) (() => this.ShowEnemy(index + 1, callback)), 0.0f);
    }
    else
      this.battle.CameraController.SetTarget(this.Cop.transform, Vector2.zero, true, (Action) (() =>
      {
        this.battle.CameraController.IsZoomedOut = false;
        callback();
      }), 0.0f);
  }

  private void OnPhaseEnded()
  {
    // Unsubscribes on the first phase end, so the handler runs once per execution.
    this.battle.PhaseController.OnPhaseEnded -= new Action(this.OnPhaseEnded);
    this.ClearOutlines();
  }

  private void ClearOutlines()
  {
    foreach (OutlineEffect outline in this.outlines)
      outline.ClearOutline();
    this.outlines.Clear();
  }
}
