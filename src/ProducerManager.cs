using UnityEngine;

// What a unit produces: after startTime frames, productionBaseAmt (millionths) every
// productionInterval frames.
public class ProducerManager : MonoBehaviour {
	public int startTime = 0;
	public int productionInterval = 30;
	public int productionBaseAmt = 1000000;
}
