using UnityEngine;

public class DamagePopUp : MonoBehaviour {
    [SerializeField] private float lifetime = 0.6f;

    // Y-axis circle distance that it will fly away at 
    [SerializeField] private float minDist = 2f, maxDist = 3f;
    
    // How much damage the player does (Red - Orange - Yellow)
    [SerializeField] private Gradient damageGradient;
    [SerializeField] private float minGradientThreshhold;
    [SerializeField] private float maxGradientThreshold;
    
    private TMPro.TMP_Text text;
    private Vector3 iniPos;
    private Vector3 targetPos;
    private float timer;

    private void Start()
    {
        text = GetComponent<TMPro.TMP_Text>();
        
        // Get a random rotation for the player damage (Rotates the local Quaternion rather than global space)
        float damageRotation = Random.rotation.eulerAngles.z;
        
        // Starts half a unit above the object.
        iniPos = this.transform.position + Vector3.up * .5f;
        
        // Get a random distance for the damage
        var distance = Random.Range(minDist, maxDist);
        
        // The (d, d) offset is spun around Z by a random angle. Its length is d·√2, so a distance
        // of 2 moves about 2.83 units.
        targetPos = iniPos + Quaternion.Euler(0, 0, damageRotation) * new Vector3(distance, distance, 0);

        // Starts at zero scale and grows in Update.
        this.transform.localScale = Vector3.zero;
    }

    private void Update() {
        timer += Time.deltaTime;
        var halfway = lifetime / 2.0f;

        if (timer > lifetime)
        {
            Destroy(gameObject);
        }
        else if (timer > halfway)
        {
            // Fades toward clear only in the second half of the lifetime.
            text.color = Color.Lerp(text.color, Color.clear, (timer - halfway) / (lifetime - halfway));
        }

        // Sin runs on 0..1 radians, so the progress peaks near 0.84 at the end. The popup gets
        // about 84% of the way to targetPos and reaches a scale of about 0.21.
        transform.position = Vector3.Lerp(iniPos, targetPos, Mathf.Sin(timer / lifetime));
        this.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one * .25f, Mathf.Sin(timer / lifetime));
    }

    public void SetDamageText(int damage)
    {
        // Destroy is deferred to the end of the frame, so the text below is still set.
        if (damage <= 0)
        {
            Destroy(gameObject);
        }
        
        // InverseLerp clamps, so damage outside the thresholds takes the gradient's end colors.
        var damageColor = damageGradient.Evaluate(Mathf.InverseLerp(minGradientThreshhold, maxGradientThreshold, damage));

        // This can be called before Start has cached the text component.
        if (this.text == null)
        {
            text = GetComponent<TMPro.TMP_Text>();
        }
        
        text.text = $"<color=#{ColorUtility.ToHtmlStringRGB(damageColor)}>{damage.ToString()}";
    }

}
