/*
 * Game modes; PlayChallenge sets Game.Manager.mode to Challenge.
 */
using UnityEngine;

public enum Mode { Solo, Team, Challenge }
