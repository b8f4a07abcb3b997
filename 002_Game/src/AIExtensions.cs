/*
 * Aims a pass at the receiver's predicted position, leading them by their velocity over the puck's
 * straight-line travel time.
 */
using Game.Physics;
using HockeyModules.DataModel;
using Newtonsoft.Json;
using UnityEngine;

public static class AIExtensions
{
	public static Vector GetPassVector(this HockeyPlayerPhysics from, HockeyPlayerPhysics to, float puckMass)
	{
		float passSpeed = from.PassPower / puckMass;
		double travelTime = Vector.Distance(from.Position, to.Position) / passSpeed;
		Vector arrive = to.Position + to.Velocity * travelTime;
		return arrive - from.Position;
	}
}
