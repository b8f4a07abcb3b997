/*
 * Scrolls pooled copies of a prefab horizontally across this transform. Awake fills the pool. Each
 * frame, Update spawns one when fewer than MaxActive are moving, SpawnSeconds have passed and the
 * pool is not empty. It then moves every active copy and returns those with |x| beyond SpawnX to
 * the pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ZamboniScroller : MonoBehaviour {

	public GameObject ZamboniPrefab;

	public float SpawnX = 800;
	public int SpawnY = 300;
	public int MaxActive = 5;
	public float SpawnSeconds = 2;
	public float Speed = 1;

	private Queue<GameObject> m_ZamboniPool;
	private List<GameObject> m_ActiveZambonis;

	/// <summary>
	/// MinValue makes the first spawn happen on the first Update.
	/// </summary>
	private DateTime m_LastSpawn = DateTime.MinValue;
	private int m_NumActive;
	private System.Random random;

	private void Awake() {
		m_ZamboniPool = new Queue<GameObject> ();
		// The pool always holds five copies, so a MaxActive above 5 is capped by the pool running
		// empty.
		for (int i = 0; i < 5; i++) {
			var b = Instantiate (ZamboniPrefab, transform, false);
			b.SetActive (false);
			b.transform.SetSiblingIndex (1);
			m_ZamboniPool.Enqueue (b);
		}

		random = new System.Random ();
		m_ActiveZambonis = new List<GameObject> ();
	}
	
	// Update is called once per frame
	void Update () {
		// Spawn a new one.
		if (m_NumActive < MaxActive && DateTime.UtcNow > m_LastSpawn + TimeSpan.FromSeconds (SpawnSeconds) && m_ZamboniPool.Count > 0) {
			SpawnZamboni ();
		}

		// Make active bodies move
		m_ActiveZambonis.ForEach(x=> {
			// The x scale is +1 or -1 and doubles as the direction, so with Speed 1 a copy moves
			// one unit per second.
			x.transform.localPosition += new Vector3(x.transform.localScale.x * Speed * Time.deltaTime, 0, 0);
		});

		// Get rid of excities
		foreach (var z in m_ActiveZambonis.Where(x=>Math.Abs(x.transform.localPosition.x) > SpawnX)) {
			z.SetActive (false);
			m_ZamboniPool.Enqueue (z);
		}

		m_ActiveZambonis.RemoveAll (x => Math.Abs (x.transform.localPosition.x) > SpawnX);
		m_NumActive = m_ActiveZambonis.Count;
	}

	private void SpawnZamboni() {
		// A direction of +1 starts the copy at -SpawnX moving right. Its start |x| equals SpawnX,
		// which is not greater, so it is not culled at once.
		var direction = random.NextDouble () > .5 ? 1 : -1;
		var z = m_ZamboniPool.Dequeue ();
		// Next excludes its upper bound, so with SpawnY 300 the y value falls between -300 and
		// 299.
		z.transform.localPosition = new Vector2 (-direction * SpawnX, random.Next(-SpawnY, SpawnY));
		z.SetActive (true);
		m_ActiveZambonis.Add (z);
		z.transform.localScale = new Vector3 (direction, 1, 1);
		m_LastSpawn = DateTime.UtcNow;
	}
}
