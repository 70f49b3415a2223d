/*
 * Mirrors FlyoffTextUp with the test reversed. When the bezier end target sits at or above the
 * choreography origin, it plays the shifted path; otherwise it plays the default path.
 */
using UnityEngine;

public class FlyoffTextDown : FlyoffTextUp
{
	public override void play(Choreography.Options options)
	{
		if (m_path_default == null)
		{
			build_paths();
		}

		if (options.BezierOptions.End != null && 
			((Transform)(options.BezierOptions.End)).position.y >= options.ChoreographyOrigin.transform.position.y)
		{
			m_bezier.Points = m_path_shifted;
		}
		else
		{
			m_bezier.Points = m_path_default;
		}

		base.play(options);
	}
}
