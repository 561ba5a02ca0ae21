/*
 * A pickup coin that falls onto the ground found below it, bounces until it is slow, and spins at
 * a rate set by its colour. SetCoinType must run after Awake, because it uses the base scale and
 * the model child that Awake stores. Any vehicle that touches the trigger destroys the coin, but
 * only the player's touch plays a sound and credits the coin.
 */
using UnityEngine;

public class Coin : Photon.MonoBehaviour 
{
	CoinType coinType;
	Transform model;	
	
	float fallingVelocity = 0f;
	float groundHeight;
	float baseScale;
	
	bool falling = true;
	
	public Texture[] coinTextures;
	
	
	void Awake()
	{
		baseScale = transform.localScale.x;
		
		model = transform.GetChild(0);
		model.Rotate(0f, Random.Range(0,360),0f);
	}
	
	void Start()
	{
		RaycastHit hit;
		
		// If nothing lies below, groundHeight stays 0; the renderer's half height is then added so
		// the coin rests on the ground rather than sinking into it.
		if ( Physics.Raycast(transform.position, -Vector3.up, out hit ))
		{
			groundHeight = hit.point.y;
		}
		
		groundHeight += model.GetComponent<Renderer>().bounds.extents.y;
	}
	
	public void SetCoinType(CoinType type)
	{
		coinType = type;

		// If coin's type is unspecified we attempt to assign it randomly
		if (coinType == CoinType.Random)
		{
			// Random gives yellow 75% of the time; the remaining 25% splits into red at 6.25% and
			// blue at 18.75%.
			coinType = CoinType.Yellow;
			if (Random.value < 0.25f)
			{
				if (Random.value < 0.25f)
					coinType = CoinType.Red;
				else
					coinType = CoinType.Blue;
			}
		}		
		
		if(coinType == CoinType.Blue)
			transform.localScale = Vector3.one * baseScale * 1.25f;
		else if(coinType == CoinType.Red)
			transform.localScale = Vector3.one * baseScale * 1.75f;
		else
			transform.localScale = Vector3.one * baseScale;
		
		SetMaterial();
	}
	
	void SetMaterial()
	{	
		if (coinType == CoinType.Red)
		{
			model.GetComponent<Renderer>().materials[0].color = Color.red;
			// coinTextures needs three entries: index 0 for yellow, 1 for blue and 2 for red.
			// Material 0 takes the tint and material 1 takes the texture.
			model.GetComponent<Renderer>().materials[1].mainTexture = coinTextures[2];
		}
		else if (coinType == CoinType.Blue)
		{
			model.GetComponent<Renderer>().materials[0].color = Color.blue;
			model.GetComponent<Renderer>().materials[1].mainTexture = coinTextures[1];
		}
		else
		{		
			model.GetComponent<Renderer>().materials[0].color = new Color(1,0.957f,0.207f);
			model.GetComponent<Renderer>().materials[1].mainTexture = coinTextures[0];
		}
	
	}
	
	void FixedUpdate()
	{
		if(!GameUtils.IsLowEndDevice())
		{
			if(coinType == CoinType.Yellow)
				model.Rotate(0.0f, 7.5f, 0.0f);
			else if(coinType == CoinType.Blue)
				model.Rotate(0.0f, 5.0f, 0.0f);
			else if(coinType == CoinType.Red)
				model.Rotate(0.0f, 2.5f, 0.0f);
		}

		if(falling)
		{
			// Gravity is 70 units/s², with a drag of 10% of the current speed per second.
			fallingVelocity += 70 * Time.fixedDeltaTime;
			fallingVelocity -= fallingVelocity * 0.1f * Time.fixedDeltaTime;
			
			transform.position += Vector3.down * (fallingVelocity * Time.fixedDeltaTime);
			
			if(transform.position.y < groundHeight)
			{
				transform.position = new Vector3(transform.position.x, groundHeight, transform.position.z);
				// Each ground hit reverses the speed at 40%. For example, 45 becomes -18, which is
				// under 20, so falling stops.
				fallingVelocity = -fallingVelocity * 0.40f;

				if(GameUtils.IsLowEndDevice() || Mathf.Abs(fallingVelocity) < 20)
				{
					falling = false;
				}
			}
		}
	}
	
	void OnTriggerEnter(Collider collider)
	{
		if(collider.gameObject.GetComponent<VehiclePhysics>())
		{
			RemoveMe();	
			
			if(collider.gameObject == GameManager.SP.GetPlayer())
			{
				AudioManager.SP.PlaySound("coin-pickup");

				if(GameManager.SP.GetComponent<Event_Collect>())
					GameManager.SP.GetComponent<Event_Collect>().GrabCoin(coinType);
			}


		}
	}
	
	void RemoveMe()
	{
		EffectsManager.SP.SpawnEffect("Coingrab", transform.position);
		Destroy(this.gameObject);
	}
}
