// Stand-in for the social SDK's Unity plug-in: keeps the challenge results posted to it, sends nothing anywhere.
using System.Collections.Generic;

public class CrystalUnityBasic
{
	public static CrystalUnityBasic singleton = new CrystalUnityBasic();

	public List<float> postedChallengeResults = new List<float>();

	public void PostChallengeResultForLastChallenge(float result)
	{
		postedChallengeResults.Add(result);
	}
}
