// Stand-in for the Unity engine: coroutines and the yield instructions they wait on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	/// <summary>
	/// Treated like yield null here, resuming on the next frame's pass; Unity resumes at the end of
	/// the current frame.
	/// </summary>
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	/// <summary>
	/// Likewise resumed on the next frame's pass here, not after the next physics step.
	/// </summary>
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal static List<Coroutine> s_All = new List<Coroutine>();

		MonoBehaviour m_Owner;
		string m_Name;
		IEnumerator m_Routine;
		bool m_Done, m_Finished;
		Coroutine m_Waiter;
		int m_YieldFrame;
		double m_ResumeAt;
		WWW m_Www;
		bool m_Nested;

		Coroutine() { }

		internal static Coroutine Begin(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (!owner.m_GameObject.m_Active)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { m_Owner = owner, m_Routine = routine, m_Name = name };
			s_All.Add(c);
			c.Advance();
			return c;
		}

		internal static void Stop(MonoBehaviour owner, string name)
		{
			foreach (Coroutine c in s_All)
				if (ReferenceEquals(c.m_Owner, owner) && (name == null || c.m_Name == name))
					c.m_Done = true;
		}

		bool OwnerAlive { get { return !m_Owner.m_Destroyed && m_Owner.m_GameObject.m_Active; } }

		// Runs to the next yield and notes what it waits for.
		void Advance()
		{
			while (true)
			{
				object y;
				try
				{
					if (!m_Routine.MoveNext())
					{
						m_Done = m_Finished = true;
						if (m_Waiter != null && !m_Waiter.m_Done)
						{
							if (m_Waiter.OwnerAlive)
								m_Waiter.Advance();
							else
								m_Waiter.m_Done = true;
						}
						return;
					}
					y = m_Routine.Current;
				}
				catch (Exception e)
				{
					m_Done = true;
					Host.LogException(e);
					return;
				}
				if (m_Done)
					return;
				m_YieldFrame = Time.frameCount;
				m_Nested = false;
				m_Www = y as WWW;
				m_ResumeAt = 0;
				Coroutine inner = y as Coroutine;
				WaitForSeconds wait = y as WaitForSeconds;
				if (inner != null)
				{
					// A finished one lets this one go on at once; a stopped one never resumes it.
					if (inner.m_Finished)
						continue;
					inner.m_Waiter = this;
					m_Nested = true;
				}
				else if (wait != null)
					m_ResumeAt = Time.s_Time + wait.m_Seconds;
				return;
			}
		}

		// Resumes every coroutine whose wait is over (not those that yielded during this frame).
		internal static void ResumeAll()
		{
			int frame = Time.frameCount;
			foreach (Coroutine c in s_All.ToArray())
			{
				if (c.m_Done || c.m_YieldFrame >= frame)
					continue;
				if (!c.OwnerAlive)
					c.m_Done = true;
				else if (!c.m_Nested && Time.s_Time + 1e-6 >= c.m_ResumeAt && (c.m_Www == null || c.m_Www.isDone))
					c.Advance();
			}
			s_All.RemoveAll(c => c.m_Done);
		}
	}
}
