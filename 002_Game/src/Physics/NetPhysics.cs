/*
 * Represents a goal. It scales itself from the net model's depth and height and raises
 * OnGoalScored whenever a collider tagged puck enters its trigger. It also reports the post
 * spacing and whether a point lies inside it.
 */
using System;
using HockeyModules.DataModel;
using UnityEngine;

namespace Game.Physics
{
	public class NetPhysics : MonoBehaviour
	{
		private Collider2D m_Collider;
		public event OnGoalScoredHandler OnGoalScored;

		public HockeyModules.DataModel.Vector Position { get { return transform.position.FromUnityVector(); } }
		public HockeyModules.DataModel.Vector Rotation { get { return transform.rotation.eulerAngles.FromUnityVector(); } set { } }
		public float Width { get { return Math.Abs(TopPost.position.y - BottomPost.position.y); } }

		public Transform TopPost;
		public Transform BottomPost;

		public void Initialize( HockeyModules.DataModel.Net net)
		{
            transform.localScale = new Vector3(net.Depth, net.Height);
            m_Collider = GetComponent<Collider2D>();
		}

		/// <summary>
		/// Tests against the collider's axis-aligned bounds, so Initialize must have run first.
		/// </summary>
		public bool IsPointInNet( Vector3 point)
		{
			return m_Collider.bounds.Contains(point);
		}

        void OnTriggerEnter2D(Collider2D collision)
        {
			if (collision.tag != "puck")
				return;
			if (OnGoalScored != null)
			{
				OnGoalScored();
			}	
		}
	}
}
