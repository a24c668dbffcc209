using UnityEngine;

public class CubePowerGenBulletScript : MonoBehaviour {

	// The cube that becomes the power, and the power it becomes.
	public GameCube TargetCubeScript;
	public int PowerType;
	private float flyTime = 0.3f;

	void Start () {
		iTween.MoveTo(this.gameObject,iTween.Hash("position",TargetCubeScript.transform.localPosition
						,"time",flyTime,"easetype",iTween.EaseType.linear,"islocal",true,"onComplete","bulletArrivedHandle","onCompleteTarget",this.gameObject));
	}

	// The first bullet to arrive turns the kept cube into the power.
	private void bulletArrivedHandle()
	{
		if(TargetCubeScript != null && TargetCubeScript.PowerToBeFlag)
		{
			TargetCubeScript.PowerToBeFlag = false;
			TargetCubeScript.SetPowerType(PowerType);
		}
		Destroy(this.gameObject);
	}
}
