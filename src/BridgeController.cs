/*
 * A bridge block that, on touching an object named "Bar", plays a placement sound chosen by its
 * material and checks whether it landed within 0.14 units of the bar's center. It then records its
 * x/z offset from the bar so it can follow the bar while the bar is tweening. A perfect landing
 * snaps it to the center, shows the perfect symbol and flies three stars to the score multiplier
 * HUD. Outside tutorial mode it also issues a coin through the bar parent's BarController. Leaving
 * the bar, or being found outside the bar's width, raises a warning sign, shakes and focuses the
 * camera and reports game over. The GameManager, bar, bar parent and material setters must run
 * before any collision, because these paths dereference them.
 */
using UnityEngine;
using DG.Tweening;

public class BridgeController : MonoBehaviour 
{
    private float alpha;
    /// <summary>
    /// Set on the first collision with a layer 10 object, so AddScore runs only once per bridge.
    /// </summary>
    private bool isTouchedByCar;
    private GameManager gameInstance;
    
    /// <summary>
    /// The bar whose position sets both the perfect distance and the follow offset.
    /// </summary>
    public GameObject barInstance {get;set;}
    /// <summary>
    /// Supplies the rotation, width (x scale), position and BarController used by the fall-outside
    /// and perfect checks.
    /// </summary>
    public GameObject barParentInstance {get;set;}

    public ParticleSystem tapBridgeParticle;
    //karena dinamis sehingga memerlukan index agar class bridge lain tetap bisa berjalan
    public int BridgeIndex;

    public GameObject PerfectSymbol;
    public GameObject SmallStarPrefab;
    public bool tutorialModeOn {get; set;}

    private bool ShouldZeroYRotation;

    /// <summary>
    /// World x/z distance from barInstance, captured at landing; the stored y of 1.2 is not read by
    /// Update.
    /// </summary>
    private Vector3 offsetWithBar;
    /// <summary>
    /// Becomes true only in SetOffsetWithBar, so the bridge follows the bar only after it has
    /// landed.
    /// </summary>
    private bool moveWithBar = false;
    /// <summary>
    /// Once true, it suppresses the placement sound and stops OnCollisionExit from raising another
    /// warning.
    /// </summary>
    public bool hasShownWarningSign = false;
    private Material bridgeMaterial;
    private GameObject warningSign;
    public GameObject warningSignPrefab;

    AudioSource audioSource;
    public AudioClip starAppear, starReach, blockWoodPlaced, blockSilverPlaced, blockGoldPlaced, warningSFX;
    // Use this for initialization
    void Awake () 
    {
        // Every sound this bridge makes goes through this one AudioSource as a one-shot.
        audioSource = GetComponent<AudioSource>();
    }

    public void SetBridgeMaterial(Material inputMaterial)
    {
        bridgeMaterial = inputMaterial;
        // Assigning sharedMaterial keeps the material asset itself, so its name can be matched in
        // OnCollisionEnter.
        GetComponent<MeshRenderer>().sharedMaterial = bridgeMaterial;

    }

    public void PlayHitParticle()
    {
        tapBridgeParticle.Play();
    }

    public void SetGameInstance(GameManager game)
    {
        gameInstance = game;
    }

    void SetPerfectOn()
    {
        // IsPerfectOn reads this activation, so the symbol being active is the record of a perfect
        // landing.
        PerfectSymbol.gameObject.SetActive(true);
        // Starts at zero scale and pops to (0.25, 0.25, 0.5) over 0.35 s.
        PerfectSymbol.gameObject.transform.localScale = new Vector3(0,0,0);
        PerfectSymbol.gameObject.transform.DOScale(new Vector3(0.25f, 0.25f, 0.5f), 0.35f);
 
    }

    void SetOffsetWithBar()
    {
        // Taken from the current world positions; a perfect landing calls this only after the snap
        // tween finishes, so the offset is measured from the centered position.
        offsetWithBar = new Vector3(transform.position.x - barInstance.transform.position.x, 1.2f, transform.position.z - barInstance.transform.position.z);
        moveWithBar = true;
        // With worldPositionStays true the bridge keeps its world pose, so Update has to move it
        // with the bar by hand.
        transform.SetParent(null, true);
    }

    public void SetBarParentInstance(GameObject Bar)
    {
        barParentInstance = Bar;
    }

    public void SetBarInstance(GameObject Bar)
    {
        barInstance = Bar;
    }

    

    /// <summary>
    /// Runs only for the star flagged to update the multiplier, so each perfect landing increments
    /// the perfect score once.
    /// </summary>
    void AfterAnimationToScoreMultiplier(GameObject stars)
    {
        audioSource.PlayOneShot(starReach);
        gameInstance.IncrementBridgeScorePerfect();
        Destroy(stars);
    }

    void CreateStarParticle()
    {
        audioSource.PlayOneShot(starAppear);
        // Three stars are spawned, but only the third is passed true and updates the multiplier.
        GameObject SmallStar1 = Instantiate(SmallStarPrefab);

        GameObject SmallStar2 = Instantiate(SmallStarPrefab);
        
        GameObject SmallStar3 = Instantiate(SmallStarPrefab);

        // Start delays of 0.5, 0.55 and 0.6 s stagger the arrivals; the third star finishes last,
        // at 0.6 + 0.55 = 1.15 s.
        FlyStarParticle(SmallStar1, false, new Vector3(-1, 1, 0), 0.5f);
        FlyStarParticle(SmallStar2, false, new Vector3(0.5f, 1, 0), 0.55f);
        FlyStarParticle(SmallStar3, true, new Vector3(0, 1, 0.5f), 0.6f);
    }

    void FlyStarParticle(GameObject SmallStar, bool UpdateScoreMultiplier, Vector3 MoveBy, float delay)
    {
        // Starts at zero scale on the bridge, then fades in, grows to full size and drifts by
        // MoveBy over 0.5 s.
        SmallStar.transform.localScale = Vector3.zero;
        SmallStar.transform.position = this.transform.position;
        SmallStar.gameObject.SetActive(true);
        SmallStar.GetComponent<SpriteRenderer>().DOFade(1f, 0.5f);
        SmallStar.transform.DOScale(Vector3.one, 0.5f);
        SmallStar.transform.DOBlendableMoveBy(MoveBy, 0.5f);


        // The loop count of -1 repeats the spin without end, so this tween never completes on its
        // own.
        SmallStar.transform.DOBlendableLocalRotateBy(new Vector3(0, 0, 360), 0.5f, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(-1, LoopType.Restart);

        // The HUD screen point is converted to world space once, when this line runs, so camera
        // motion after that is not followed.
        SmallStar.transform.DOMove(UnityEngine.Camera.main.ScreenToWorldPoint(GameManager.GetScoreMultiplierHUDPosition()), 0.55f).SetDelay(delay);

        if (UpdateScoreMultiplier)
        {
            // The fade uses the same delay and duration as the move, so it completes just as the
            // star reaches the HUD.
            SmallStar.GetComponent<SpriteRenderer>().DOFade(0f, 0.55f).SetDelay(delay).OnComplete(() => AfterAnimationToScoreMultiplier(SmallStar));
        }
        else
        {
            SmallStar.GetComponent<SpriteRenderer>().DOFade(0f, 0.55f).SetDelay(delay).OnComplete(() => Destroy(SmallStar));
        }
    }

    
	
   

    public bool IsPerfectOn()
    {
        return PerfectSymbol.gameObject.activeSelf;
    }
	
   public void playSplash ()
    {
        Debug.Log("splashed ");
    }

    

    void IssueCoin(Vector3 position, int bridgeIndex)
    {
        // Sends the bridge's own current position and BridgeIndex to the bar parent's
        // BarController.
        barParentInstance.GetComponent<BarController>().IssueCoin(transform.position, BridgeIndex);
    }

    /// <summary>
    /// Returns true and raises the warning only when the bridge's 2-unit span has no overlap at all
    /// with the bar's width on the axis the bar faces. Yaw is compared exactly against 0/180 and
    /// 90/270, and any other yaw returns false. Example: a bar of width 4 at x=0 spans -2..2. A
    /// bridge at x=3.5 spans 2.5..4.5, and 2.5 &gt; 2, so it is outside. A bridge at x=2.9 spans
    /// 1.9..3.9 and still overlaps.
    /// </summary>
    public bool CheckIfBridgeFallOutsideBar()
    {
        // karena bridge selalu dengan ukuran 1 maka dimensi si bridge juga 2 baik 
        float BridgeDimension = 2;

        // memasukkan width dari si parent bar instance ke dalam BarWidth
        float BarWidth = barParentInstance.transform.localScale.x;
        // cek rotasi bar, jika sumbu y adalah 0 atau 180 derajat maka bridge sejajar dengan sumbu x dari bar
        // jika rotasi bar berubah maka dimensi dari bar dan bridge menjadi miring dan tidak sejajar dengan kedua sumbu
        if(barParentInstance.transform.rotation.eulerAngles.y == 0 || barParentInstance.transform.rotation.eulerAngles.y == 180)
        {
            // cek posisi x dari bridge apakah di tengah dari posisi bar pada sumbu x yang mana di situ berarti terletak di posisi bar yang benar
            // jika kurang atau lebih dari situ di cek apakah bridge melewati kanan dan kiri dari dimensi bar
            
           float BarPositiveXAxis = barParentInstance.transform.position.x + BarWidth/2;
           // The bar is centered on its position, so each edge lies half its width away.
           float BarNegativeXAxis = barParentInstance.transform.position.x - BarWidth/2;
           float BridgePositiveXAxis = transform.position.x + BridgeDimension/2;
           float BridgeNegativeXAxis = transform.position.x - BridgeDimension/2;

           // Any overlap, however small, counts as still on the bar.
           if(BridgeNegativeXAxis > BarPositiveXAxis || BridgePositiveXAxis < BarNegativeXAxis)
           {
              ShowWarningSign();
              return true;
           }
        }
        //kalau diletakkan melenceng maka arahnya ga sejajar dengan salah satu sumbu dari bar yang mana sejajar dengan diagonal bar
        else if(barParentInstance.transform.rotation.eulerAngles.y == 270 || barParentInstance.transform.rotation.eulerAngles.y == 90)
        {
            //sama seperti kondisi sebelumnya yaitu di bar saat sejajar dengan sumbu z jadi dicek apakah di tenga, kanan lenceng atau kiri lenceng

            float BarPositiveZAxis = barParentInstance.transform.position.z + BarWidth/2;
           
            // For 90/270 yaw the bar's width runs along world z, so the same span test uses z.
            float BarNegativeZAxis = barParentInstance.transform.position.z - BarWidth/2;
          
            float BridgePositiveZAxis = transform.position.z + BridgeDimension/2;
            float BridgeNegativeZAxis = transform.position.z - BridgeDimension/2;

            if(BridgeNegativeZAxis > BarPositiveZAxis || BridgePositiveZAxis < BarNegativeZAxis)
           {
              ShowWarningSign();
              return true;
           }
        }
        // Returned for yaw values outside the four exact angles, as well as for an overlap.
        return false;       
    }

	
    /// <summary>
    /// Reads the bar through barInstance and barParentInstance, not through its argument. Returns
    /// true only for a landing within ±0.14 units of the bar center on the axis matching the bar's
    /// yaw.
    /// </summary>
    bool CheckPerfect(GameObject Bar)
    {
        if(barParentInstance.transform.rotation.eulerAngles.y == 0 || barParentInstance.transform.rotation.eulerAngles.y == 180)
        {
            // Parenting happens before the snap, so the local-space tween moves the bridge
            // relative to the bar.
            transform.parent = barInstance.transform;
            // Example: bar x 5.00 and bridge x 5.10 give -0.10, which is within ±0.14, so the
            // landing is perfect; a bridge at x 5.20 gives -0.20, which is not.
            float distance = barInstance.transform.position.x - transform.position.x;
            bool isPerfect = false;

            if (distance >= -0.14f && distance <= 0.14f)
            {
                // A 0.1 s snap to the bar center; the offset capture, the unparenting and the coin
                // all wait for this tween to complete.
                transform.DOLocalMoveX(0f, 0.1f).OnComplete(() =>
                {
                    SetOffsetWithBar();
                    if(!tutorialModeOn)
                    {
                        IssueCoin(transform.position, BridgeIndex);
                    }
                });
                isPerfect = true;
                GetComponent<BridgeController>().SetPerfectOn();
                // Tutorial mode still shows the perfect symbol but skips the stars, the sound and,
                // in the snap callback, the coin.
                if(!tutorialModeOn)
                {
                    CreateStarParticle();
                    gameInstance.PlayPerfectSFX();
                }
            }
            return isPerfect;
        }
        else if(barParentInstance.transform.rotation.eulerAngles.y == 90 || barParentInstance.transform.rotation.eulerAngles.y == 270)
        {
            Debug.Log("got into barinstance 90 or 270");
            // For 90/270 yaw the bar is measured along world z.
            float distance = barInstance.transform.position.z - transform.position.z;
            transform.parent = barInstance.transform;
            bool isPerfect = false;

            if (distance >= -0.14f && distance <= 0.14f)
            {
                transform.DOLocalMoveX(0f, 0.1f).OnComplete(() =>
                {
                    SetOffsetWithBar();
                    if(!tutorialModeOn)
                    {
                        IssueCoin(transform.position, BridgeIndex);
                    }
                });
                isPerfect = true;
                GetComponent<BridgeController>().SetPerfectOn();
                if(!tutorialModeOn)
                {
                    CreateStarParticle();
                    gameInstance.PlayPerfectSFX();
                }
            }
            return isPerfect;
        }
        // Any other yaw leaves the bridge unparented and not perfect; OnCollisionEnter then
        // captures the offset directly.
        return false;
        
    }

    void OnCollisionEnter(Collision other)
    {
        // Only an object named exactly "Bar" counts as a landing surface.
        if (other.gameObject.name == "Bar")
        {
            if (!hasShownWarningSign)
            {
                // The clip is picked by the material's name; any other name plays no placement
                // sound.
                if(bridgeMaterial.name == "car game"){
                audioSource.PlayOneShot(blockWoodPlaced);
                }
                else if(bridgeMaterial.name == "TI Silver Mine"){
                audioSource.PlayOneShot(blockSilverPlaced);
                }
                else if(bridgeMaterial.name == "TI Gold Rose"){
                audioSource.PlayOneShot(blockGoldPlaced);
                }
            }
            
            // A non-perfect landing captures the offset at once, while a perfect one defers it to
            // the snap tween's callback.
            if(!CheckPerfect(other.gameObject))
            {
                SetOffsetWithBar();
            }           
        }
        else if (other.gameObject.layer == 10 && !isTouchedByCar)
        {
            // Set before AddScore, so later contacts with layer 10 objects do not score again.
            isTouchedByCar = true;
            gameInstance.AddScore();
        }
    }

    public void DestroyWarningSign()
    {
        if (warningSign == null){
            return;
        }
        Destroy(warningSign);
    }

    void ShowWarningSign()
    {
        // Physics is frozen while the sign is shown and released when the sign finishes shrinking,
        // letting the bridge fall afterward.
        GetComponent<Rigidbody>().isKinematic =  true;
        gameInstance.ShakeCamera();
        gameInstance.FocusCameraOnMe(transform.position);

        hasShownWarningSign = true;
        warningSign = Instantiate(warningSignPrefab);
        // The sign sits 1.15 units above the bridge and grows from zero height to full height in
        // 0.2 s.
        warningSign.transform.position = new Vector3(transform.position.x, transform.position.y + 1.15f, transform.position.z);
        warningSign.transform.localScale = new Vector3(1, 0, 1);
        warningSign.transform.DOScaleY(1, 0.2f).SetEase(Ease.InOutBounce);
        audioSource.PlayOneShot(warningSFX);

        // Game over is reported immediately, before the sign's hide animation starts.
        GameManager.SetGameOver(this.gameObject);
        // The 1 s delay keeps the sign visible before a 0.2 s shrink; its completion restores
        // physics and removes the sign.
        warningSign.transform.DOScaleY(0, 0.2f).SetEase(Ease.InOutBounce).SetDelay(1f).OnStart(() => {})
            .OnComplete(() => {
                GetComponent<Rigidbody>().isKinematic = false;
                Destroy(warningSign);
            });
    }

    void OnCollisionStay(Collision other)
    {
    }

    void OnCollisionExit(Collision other)
    {
        if (other.gameObject.name == "Bar" && !hasShownWarningSign)
        {
            // Unparenting keeps the bridge where it is in the world, so the bar no longer carries
            // it.
            transform.SetParent(null, true);
            ShowWarningSign();
        }
        
    }


    // Update is called once per frame
    void Update () 
    {
        // The bridge follows only while a tween is running on the bar's transform and after its
        // offset has been captured.
        if (barInstance != null && DOTween.IsTweening(barInstance.transform) && moveWithBar)
        {
            Debug.Log("moving bridge");
            // Only x and z follow the bar; the bridge keeps its own height.
            transform.position = new Vector3(barInstance.transform.position.x + offsetWithBar.x, transform.position.y, barInstance.transform.position.z + offsetWithBar.z);
        }
    }
}
