/*
 * Classifies TacticsActions values for play and UI. It tells which actions are gunshots, body-part
 * picks or interactions, and which body part a shot targets. It also tells which actions carry a
 * success chance and which skill an action maps to, and gives the localized name and description
 * of each.
 */
using System;

public static class TacticsActionsExtensions
{
  /// <summary>
  /// The plain Gun action plus the four body-part shots. IsBodyPartSelection is the same set
  /// without Gun.
  /// </summary>
  public static bool IsGunshot(this TacticsActions action) => action == TacticsActions.Gun || action == TacticsActions.ShootHand || action == TacticsActions.ShootHead || action == TacticsActions.ShootLeg || action == TacticsActions.ShootTorso;

  public static bool IsBodyPartSelection(this TacticsActions action) => action == TacticsActions.ShootHand || action == TacticsActions.ShootHead || action == TacticsActions.ShootLeg || action == TacticsActions.ShootTorso;

  public static bool IsInteractAction(this TacticsActions action) => action == TacticsActions.Interact || action == TacticsActions.OpenBackDoor || action == TacticsActions.LightSwitch || action == TacticsActions.CameraFeed || action == TacticsActions.DiffuseBomb;

  /// <summary>
  /// Only the four body-part shots are valid; any other value throws.
  /// </summary>
  public static InjuryBodyParts GetBodyPart(this TacticsActions action)
  {
    switch (action)
    {
      case TacticsActions.ShootHand:
        return InjuryBodyParts.Hand;
      case TacticsActions.ShootLeg:
        return InjuryBodyParts.Leg;
      case TacticsActions.ShootTorso:
        return InjuryBodyParts.Torso;
      case TacticsActions.ShootHead:
        return InjuryBodyParts.Head;
      default:
        throw new Exception("Invalid action: " + (object) action);
    }
  }

  /// <summary>
  /// Any value not listed, such as Tools, falls to the default and returns false.
  /// </summary>
  public static bool HasChance(this TacticsActions action)
  {
    switch (action)
    {
      case TacticsActions.Baton:
      case TacticsActions.Shocker:
      case TacticsActions.Knife:
      case TacticsActions.PepperSpray:
      case TacticsActions.Taser:
      case TacticsActions.StunGrenade:
      case TacticsActions.Arrest:
      case TacticsActions.Gun:
      case TacticsActions.ShootHand:
      case TacticsActions.ShootLeg:
      case TacticsActions.ShootTorso:
      case TacticsActions.ShootHead:
      case TacticsActions.KillOff:
      case TacticsActions.ForceOpen:
      case TacticsActions.LockPick:
      case TacticsActions.Triangulation:
      case TacticsActions.MultipleGunshots:
      case TacticsActions.AimedShot:
      case TacticsActions.OrderToSurrender:
      case TacticsActions.Interrogate:
      case TacticsActions.PostponeTheEnd:
      case TacticsActions.MisterFreeze:
      case TacticsActions.DiffuseBomb:
        return true;
      case TacticsActions.Move:
      case TacticsActions.Reload:
      case TacticsActions.Carry:
      case TacticsActions.Perks:
      case TacticsActions.MoveHidden:
      case TacticsActions.Patience:
      case TacticsActions.Overwatch:
      case TacticsActions.PutDown:
      case TacticsActions.Interact:
      case TacticsActions.OpenBackDoor:
      case TacticsActions.LightSwitch:
      case TacticsActions.CameraFeed:
        return false;
      default:
        return false;
    }
  }

  /// <summary>
  /// Maps by offset: the skill value is the action value minus 17, so an action with value 20 gives
  /// skill 3.
  /// </summary>
  public static TacticsSkills GetSkill(this TacticsActions action) => (TacticsSkills) ((int) action - 16 - 1);

  /// <summary>
  /// Localization keys are the enum name plus a suffix. Taser, for instance, looks up
  /// "Taser_ActionName", and GetDescription uses "_ActionDescription".
  /// </summary>
  public static string GetName(this TacticsActions action) => TextDatabase.Localize(action.ToString() + "_ActionName");

  public static string GetDescription(this TacticsActions action) => TextDatabase.Localize(action.ToString() + "_ActionDescription");
}
