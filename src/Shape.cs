/*
 * A draggable piece for a shape-and-colour sorting game. Unity collision and trigger callbacks
 * record ground, shape, machine and hole contact, and FixedUpdate uses that state each physics
 * step to drop the piece into a nearby hole of the same shape, then either score it or respawn it
 * when the colour differs. Shape swaps, colour changes and explosions are shader fades run as
 * coroutines; the changingShape and changingColor flags make each kind of fade run one at a time.
 * Trails are handed in through SetTrail and later detached or destroyed by the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Shape : DraggableObject
{
    public ShapeType shape;
    public ShapeColor color;

    //Different Behaviours
    public bool moving;
    public bool exploding;

    public AudioSource dragAudioSource;

    //Shape Parts
    [SerializeField]
    MeshFilter shapeMeshFilter;

    [SerializeField]
    Renderer shapeMeshRenderer;

    [SerializeField]
    MeshFilter previousShapeMeshFilter;

    [SerializeField]
    Renderer previousShapeMeshRenderer;

    [SerializeField]
    Animator shapeAnimationController;

    /// <summary>
    /// Fetched in Awake, so it is ready before Start or any SetShape call; every bounds and mesh
    /// operation below reads it.
    /// </summary>
    MeshCollider shapeCollider;

    [SerializeField]
    BoxCollider shapeBoxBounds;

    /// <summary>
    /// Respawn point: Respawn drops the piece 14 units above this position.
    /// </summary>
    Vector3 initialPosition;

    /// <summary>
    /// Holes whose trigger this piece is inside. FixedUpdate reads the list each step and clears it
    /// after a hole is handled.
    /// </summary>
    List<ObjectiveHole> collidingHoles = new List<ObjectiveHole>();

    bool onGround;
    bool touchingOtherShape;
    /// <summary>
    /// Seconds spent grounded while exploding. It resets on every ground contact, on placement and
    /// on respawn.
    /// </summary>
    float explosionCounter;
    /// <summary>
    /// Flipped on every collision and trigger entry, ground contacts included.
    /// HandleMovingShapesDirections negates the velocity while it is true.
    /// </summary>
    bool movingBackward;
    /// <summary>
    /// Once true, the moving behaviour stops until the next SetNewInitialPosition or
    /// SpecialNewInitialPosition.
    /// </summary>
    bool placedInCorrectHole = false;
    MovingShapeDirection movementDirection;

    [SerializeField]
    GameObject starCompoundColliders;
    [SerializeField]
    GameObject heartCompoundColliders;
    
    [SerializeField]
    ParticleSystem explosionShapePulse;

    [SerializeField]
    ParticleSystem bounceEffect;

    [SerializeField]
    ParticleSystem morphEffect;

    public bool OnGround {
        get {return onGround;} 
    }

    void Awake()
    {
        shapeCollider = GetComponent<MeshCollider>();
    }

    void Start()
    {
        initialPosition = transform.position;
    }

    public override void OnTouchDown()
    {
        // A moving shape caught in mid-air stops dead when touched, even though the drag below may
        // not start.
        if (moving & !onGround && !inDrag)
        {
            rigidBody.velocity = Vector3.zero;
        }

        // Dragging starts only while the piece rests on the ground or touches another shape;
        // otherwise the base touch handling is skipped.
        if (onGround || touchingOtherShape)
        {
            base.OnTouchDown();
        }
    }

    public override void OnTouchUp()
    {
        base.OnTouchUp();
    }

    public void ForceImpulse(Vector3 velocity)
    {
        rigidBody.velocity = velocity;
    }

    public void SetNewInitialPosition(Vector3 newInitialPosition)
    {
        // Unlike SpecialNewInitialPosition, this teleports the piece, returns it to layer 9,
        // unfreezes its height so it falls, and hides the explosion pulse.
        this.SetToCollisionLayer();
        this.initialPosition = newInitialPosition;
        this.transform.position = this.initialPosition;

        this.explosionCounter = 0;
        placedInCorrectHole = false;
        explosionShapePulse.gameObject.SetActive(false);

        if (moving)
        {
            // The integer Range excludes 4, so the result is 0 to 3, which maps onto the four
            // cases of HandleMovingShapesDirections.
            movementDirection = (MovingShapeDirection)UnityEngine.Random.Range(0, 4);
        }

        UnfreezeHeight();

        // Sets the shader contact point to where the piece now stands.
        shapeMeshRenderer.material.SetVector("_ContactPoint", transform.position);
    }

    /// <summary>
    /// Only updates the respawn point. The piece keeps its position and layer, keeps an active
    /// explosion pulse (recoloured to the current colour) and gets its trail back.
    /// </summary>
    public void SpecialNewInitialPosition(Vector3 newInitialPosition){
        this.initialPosition = newInitialPosition;

        this.explosionCounter = 0;
        placedInCorrectHole = false;

        if(!exploding){
            explosionShapePulse.gameObject.SetActive(false);
        } else {
            ParticleSystem.MainModule pulseModule = explosionShapePulse.main;
            pulseModule.startColor = ShapeColorHelper.Colors[this.color];
        }

        if (moving)
        {
            movementDirection = (MovingShapeDirection)UnityEngine.Random.Range(0, 4);
        }

        EnableTrail();
    }

    /// <summary>
    /// Swaps the meshes at once without a fade. The two overloads apply the same collider rules,
    /// and this one leaves the colour and material untouched.
    /// </summary>
    public void SetShape (ShapeType shapeType, Mesh filterMesh, Mesh colliderMesh)
    {
        shape = shapeType;

        shapeMeshFilter.mesh = filterMesh;

        shapeCollider.sharedMesh = colliderMesh;

        // Stars and hearts get their compound child colliders, and the mesh collider becomes a
        // trigger. Other shapes collide through the mesh collider itself.
        switch (shapeType){
            case ShapeType.Star:
                starCompoundColliders.SetActive(true);
                heartCompoundColliders.SetActive(false);
                shapeCollider.isTrigger = true;
            break;
            case ShapeType.Heart:
                heartCompoundColliders.SetActive(true);
                starCompoundColliders.SetActive(false);
                shapeCollider.isTrigger = true;
            break;
            default:
                starCompoundColliders.SetActive(false);
                heartCompoundColliders.SetActive(false);
                shapeCollider.isTrigger = false;
            break;
        }

        this.SetShapeBoxBounds();
    }

    public void SetShape (ShapeType shapeType, ShapeColor shapeColor, Mesh mesh, Mesh colliderMesh, Material baseMaterial)
    {
        shape = shapeType;
        color = shapeColor;

        shapeMeshFilter.mesh = mesh;

        shapeCollider.sharedMesh = colliderMesh;

        switch (shapeType)
        {
            case ShapeType.Star:
                starCompoundColliders.SetActive(true);
                heartCompoundColliders.SetActive(false);
                shapeCollider.isTrigger = true;
                break;
            case ShapeType.Heart:
                heartCompoundColliders.SetActive(true);
                starCompoundColliders.SetActive(false);
                shapeCollider.isTrigger = true;
                break;
            default:
                starCompoundColliders.SetActive(false);
                heartCompoundColliders.SetActive(false);
                shapeCollider.isTrigger = false;
                break;
        }

        // Renderer.materials returns a copy of the array, so the first slot is changed and the
        // array assigned back. _PreviousColor then holds the starting colour for later fades and
        // particle tints.
        Material[] materials = shapeMeshRenderer.materials;
        materials[0] = baseMaterial;
        shapeMeshRenderer.materials = materials;
        shapeMeshRenderer.material.SetColor("_PreviousColor", ShapeColorHelper.Colors[shapeColor]);

        this.SetShapeBoxBounds();
    }

    /// <summary>
    /// Sizes the box from the collider's world-space extents, widened by 20% on x and 10% on z. For
    /// example 1×0.5×1 becomes 1.2×0.5×1.1. The centre comes from the mesh's local bounds.
    /// </summary>
    public void SetShapeBoxBounds() {
            Vector3 size = shapeCollider.bounds.max - shapeCollider.bounds.min;
            size.x *= 1.2f;
            size.z *= 1.1f;
            shapeBoxBounds.size = size;
            shapeBoxBounds.center = shapeCollider.sharedMesh.bounds.center;
    }

    /// <summary>
    /// Copies another piece's behaviour and appearance. The fades start from a contact point at the
    /// world origin's x and z, at this piece's own height.
    /// </summary>
    public void SwitchShapeUsingAnother(Shape otherShape)
    {
        this.moving = otherShape.moving;
        this.movementDirection = otherShape.movementDirection;
        this.exploding = otherShape.exploding;
        Vector3 contactPoint = Vector3.zero;
        contactPoint.y = transform.position.y;

        // Shape and colour change independently, and only when they differ, so an identical piece
        // starts no fade.
        if(otherShape.shape != this.shape ){
            this.changingShapeThroughLevelChange = true;
            SwitchShape(otherShape.shape, otherShape.shapeMeshFilter.mesh, otherShape.shapeCollider.sharedMesh, contactPoint);
        }

        if (otherShape.color != this.color)
        {
            SetShapeColor(otherShape.color, contactPoint);
        }
    }

    /// <summary>
    /// Cross-fades to a new mesh. A hidden copy keeps drawing the old mesh and fades out while the
    /// new one fades in.
    /// </summary>
    public void SwitchShape (ShapeType nextShapeType, Mesh nextFilterMesh, Mesh nextColliderMesh, Vector3 pointOfContact)
    {
        Vector4 objectPoint = pointOfContact;
        Vector4 transformedPoint = new Vector4(transform.position.x, transform.position.y, transform.position.z, 1f);
        // While another shape fade or explosion runs, the request is dropped entirely, including
        // the shape field.
        if(changingShape){
            return;
        }

        shape = nextShapeType;
        Material[] materials = shapeMeshRenderer.materials;

        previousShapeMeshRenderer.materials = materials;
        previousShapeMeshRenderer.materials[0].SetFloat("_AlphaMask", 1f);
        previousShapeMeshRenderer.materials[0].SetVector("_ContactPoint", objectPoint);
        previousShapeMeshFilter.gameObject.SetActive(true);

        previousShapeMeshFilter.mesh = shapeMeshFilter.mesh;
        materials[0].SetFloat("_AlphaMask", 0f);
        // The new mesh's contact point is the contact mirrored through the piece's position,
        // 2·position − contact. A position of (1,0,2) with contact (0,0,0) gives (2,0,4,2); w is 2
        // because the Vector3 contact converts with w 0.
        materials[0].SetVector("_ContactPoint",transformedPoint + (transformedPoint-objectPoint));

        shapeMeshFilter.mesh = nextFilterMesh;
        shapeCollider.sharedMesh = nextColliderMesh;
        switch (nextShapeType){
            case ShapeType.Star:
                starCompoundColliders.SetActive(true);
                heartCompoundColliders.SetActive(false);
                shapeCollider.isTrigger = true;
                break;
            case ShapeType.Heart:
                heartCompoundColliders.SetActive(true);
                starCompoundColliders.SetActive(false);
                shapeCollider.isTrigger = true;
                break;
            default:
                starCompoundColliders.SetActive(false);
                heartCompoundColliders.SetActive(false);
                shapeCollider.isTrigger = false;
                break;
        }

        this.SetShapeBoxBounds();

        ParticleSystem.MainModule morphModule = morphEffect.main;
        // The morph particles take the colour currently stored as _PreviousColor, the colour shown
        // before any running colour fade completes.
        morphModule.startColor = materials[0].GetColor("_PreviousColor");
        morphEffect.Play();

        StartCoroutine(LerpShapeSwitch(0.75f));
    }

    /// <summary>
    /// Waits until no other shape fade or explosion holds changingShape, then fades over duration
    /// seconds of frame time.
    /// </summary>
    IEnumerator LerpShapeSwitch (float duration)
    {
        while(changingShape){
            yield return Yielders.EndOfFrame;
        }
        changingShape = true;
        for (float t = duration; t > 0; t-= Time.deltaTime)
        {
            if(stopChangingShape){
                break;
            }
            // With r = t/duration falling from 1 to 0, the new mesh's mask rises as 1 − r², and
            // the old mesh's falls as r² − 0.1, clamped by Lerp. At r = 0.5 they are 0.75 and
            // 0.15. The old mask reaches 0 once r drops to about 0.32.
            float lerp = Mathf.Lerp(0f, 1f, (t / duration)*(t / duration)-0.1f);
            float antiLerp = Mathf.Lerp(1f, 0f, (t / duration)*(t / duration));

            shapeMeshRenderer.materials[0].SetFloat("_AlphaMask", antiLerp);
            previousShapeMeshRenderer.materials[0].SetFloat("_AlphaMask", lerp);

            yield return Yielders.EndOfFrame;
            }
            // Frame steps rarely land exactly on 0, so the new mesh is forced fully visible, the
            // flags are released, and the old-mesh copy is hidden.
            shapeMeshRenderer.materials[0].SetFloat("_AlphaMask", 1f);
            changingShape = false;
            stopChangingShape = false;

            previousShapeMeshFilter.gameObject.SetActive(false);
        }
    bool changingColor = false;
    bool stopChangingColor = false;
    bool changingShape = false;
    bool stopChangingShape = false;
    bool changingShapeThroughLevelChange = false;

     /// <summary>
     /// Also true during a running colour fade, so callers can request a colour the field already
     /// holds and still retarget the fade.
     /// </summary>
     public bool CheckIfColorChangeNecessary(ShapeColor newShapeColor){
        return this.color != newShapeColor || changingColor;
    }
    /// <summary>
    /// The color field changes at once, so hole matching in FixedUpdate uses the new colour before
    /// the fade ends.
    /// </summary>
    public void SetShapeColor (ShapeColor shapeColor, Vector3 pointOfContact )
    {
        // Makes a running fade break at its next frame. The new coroutine waits on changingColor
        // until that fade has finished and cleared both flags.
        if(changingColor){
            stopChangingColor = true;
        }
        color= shapeColor;

        Vector4 objectPoint = pointOfContact;
        shapeMeshRenderer.material.SetVector("_ContactPoint", objectPoint);

        StartCoroutine(LerpShapeColor(ShapeColorHelper.Colors[color], 1f));
        
        ParticleSystem.MainModule pulseModule = explosionShapePulse.main;
        pulseModule.startColor = ShapeColorHelper.Colors[this.color];
    }

    /// <summary>
    /// Sets _NextColor and then drives _ColorMask down from 1 as r², with r = t/duration.
    /// </summary>
    public IEnumerator LerpShapeColor (Color nextColor, float duration)
    {
        while(changingColor){
            yield return Yielders.EndOfFrame;
        }

        changingColor = true;
        shapeMeshRenderer.materials[0].SetColor("_NextColor", nextColor);
        for (float t = duration; t > 0; t-= Time.deltaTime) {
            if(stopChangingColor){
                break;
            }

            float lerp = Mathf.Lerp(0f, 1f, (t / duration) * (t / duration));
            shapeMeshRenderer.materials[0].SetFloat("_ColorMask", lerp);
            
            yield return Yielders.EndOfFrame;
        }
        // Leaves the material with _PreviousColor set to the new colour and _ColorMask at 0, so
        // the next fade and the particle tints start from this colour.
        shapeMeshRenderer.materials[0].SetFloat("_ColorMask", 1f);
        shapeMeshRenderer.materials[0].SetColor("_PreviousColor", nextColor);
        shapeMeshRenderer.materials[0].SetFloat("_ColorMask", 0f);
        changingColor = false;
        stopChangingColor = false;
    }

    /// <summary>
    /// Starts the explosion fade, which ends in Respawn. The contact point uses the normalised
    /// velocity's x and z with the piece's own height as y.
    /// </summary>
    public void ExplodeShape ()
    {
        explosionShapePulse.Stop();

        Vector4 objectPoint = rigidBody.velocity.normalized;
        Vector4 transformedPoint = new Vector4(objectPoint.x, transform.position.y, objectPoint.z, 1f);
        
        shapeMeshRenderer.materials[0].SetFloat("_AlphaMask", 1f);
        shapeMeshRenderer.materials[0].SetVector("_ContactPoint", transformedPoint);
        
        ParticleSystem.MainModule morphModule = morphEffect.main;
        morphModule.startColor = shapeMeshRenderer.materials[0].GetColor("_PreviousColor");
        morphEffect.Play();

        AudioDispatcher.Instance.DispatchExplosionSound();

        StartCoroutine(LerpShapeExplosion(0.75f));
    }

    /// <summary>
    /// Uses the same changingShape lock as shape fades, so FixedUpdate's hole matching and the
    /// explosion countdown pause while the piece fades out.
    /// </summary>
    IEnumerator LerpShapeExplosion (float duration)
    {
        while(changingShape){
            yield return Yielders.EndOfFrame;
        }
        changingShape = true;

        for (float t = duration; t > 0; t-= Time.deltaTime) {
            // The mask falls as r², with r = t/duration going from 1 to 0. Then it is pinned to 0,
            // leaving the piece invisible until Respawn sets the mask back to 1.
            float lerp = Mathf.Lerp(0f, 1f, (t / duration) * (t / duration));
            shapeMeshRenderer.materials[0].SetFloat("_AlphaMask", lerp);
            yield return Yielders.EndOfFrame;
        }
        shapeMeshRenderer.materials[0].SetFloat("_AlphaMask", 0f);

        Respawn();

        changingShape = false;
        stopChangingShape = false;
    }

    GameObject shapesTrail;
    public GroundTypes shapeTrailType;

    ParticleSystem trailParticles;

    /// <summary>
    /// Attaches the trail 0.05 units below the piece and gives it this rigidbody. The trail starts
    /// hidden, and FreezeHeight shows it on landing.
    /// </summary>
    public void SetTrail(GameObject trail){
        Vector3 trailOffset = new Vector3(0, -0.05f,0);
        trail.transform.parent = transform;
        trail.transform.localPosition = trailOffset;
        shapesTrail = trail;
        shapesTrail.GetComponent<TrailMaterialModifier>().SetTrailRelatedRigidbody(this.rigidBody);
        trailParticles = trail.GetComponentInChildren<ParticleSystem>();
        shapesTrail.SetActive(false);
    }

    public void SetTrailMaterial(int trailStencilReference){
        if(shapesTrail != null){
            shapesTrail.GetComponent<TrailMaterialModifier>().SetMaterialStencilReference(trailStencilReference);
        }
    }

    public void SetTrailOffset(Vector4 trailOffset){
        if(shapesTrail != null){
            shapesTrail.GetComponent<TrailMaterialModifier>().SetMaterialOffset(trailOffset);
            SetTrailMaxSize();
        }
    }

    public void SetBounceColor(){
        ParticleSystem.MainModule bounceModule = bounceEffect.main;
        bounceModule.startColor = ShapeColorHelper.DustColor[ShapeAndColorGameManager.Instance.GetGroundType()];
    }

    /// <summary>
    /// Uses the smaller horizontal extent of the collider. A 2×1×0.8 footprint gives 0.8.
    /// </summary>
    void SetTrailMaxSize(){
        if(shapesTrail != null){
            Vector3 size = shapeCollider.bounds.max - shapeCollider.bounds.min;
            if(size.x < size.z){
                    shapesTrail.GetComponent<TrailMaterialModifier>().SetTrailMaxSize(size.x);
            } else {
                    shapesTrail.GetComponent<TrailMaterialModifier>().SetTrailMaxSize(size.z);
            }
        }
    }

    /// <summary>
    /// Leaves the trail in the scene but drops this piece's reference, so later Enable, Disable and
    /// Remove calls no longer affect it. Trails tagged with particles have their emitter switched
    /// off first.
    /// </summary>
    public void UnparentTrail(){
        if(shapesTrail != null) {
            if(shapesTrail.CompareTag("TrailWithParticles")){
                var trailParticles = shapesTrail.GetComponentInChildren<ParticleSystem>();
                trailParticles.gameObject.SetActive(false);
            }
            shapesTrail.transform.parent = null;
            shapesTrail = null;
        }
    }

    public void RemoveTrail(){
        if(shapesTrail != null) {
            Destroy(shapesTrail);
            shapesTrail = null;
        }
    }

    /// <summary>
    /// Sets IsLock after a delay. Overlapping Lock and Unlock calls each apply when their own delay
    /// expires.
    /// </summary>
    public void LockWithDelay(float delay){
        StartCoroutine(Lock(delay));
    }

    public void UnlockWithDelay(float delay){
        StartCoroutine(Unlock(delay));
    }

    public void SetToCollisionLayer ()
    {
        this.SetLayerRecursively(this.gameObject, 9);
    }

    public void SetToFreefallLayer ()
    {
        this.SetLayerRecursively(this.gameObject, 12);
    }

    /// <summary>
    /// movingBackward flips before the tag checks, so a moving shape reverses after any hit.
    /// </summary>
    void OnCollisionEnter (Collision other)
    {
        movingBackward = !movingBackward;
        if (other.gameObject.CompareTag("Ground"))
        {
            // Each ground contact restarts the pulse and zeroes the countdown, so an exploding
            // piece that keeps bouncing delays its explosion.
            if (exploding)
            {
                explosionShapePulse.gameObject.SetActive(true);
                explosionCounter = 0;
                ParticleSystem.MainModule pulseModule = explosionShapePulse.main;
                pulseModule.startColor = ShapeColorHelper.Colors[this.color];
                explosionShapePulse.Play();
            }

            // Locks the height and marks the piece grounded. This state drives dragging, drag
            // audio, friction, moving behaviour and the explosion countdown.
            FreezeHeight();

            // Bounce animation, dust and sound are skipped during shape fades and explosions.
            if(!changingShape){
                this.SetBounceColor();
                shapeAnimationController.SetTrigger("Bounce");
                bounceEffect.Play();

                AudioDispatcher.Instance.DispatchShapeToFloorCollision(
                    ShapeMaterial.Wood,
                    ShapeAndColorGameManager.Instance.GetGroundType(other.gameObject)
                );
            }
        }
        else if (other.gameObject.CompareTag("Shape"))
        {
            touchingOtherShape = true;

            float collisionMagnitude = other.relativeVelocity.magnitude;
            // Sound plays only above a relative speed of 6, and only when the dispatcher accepts
            // this pair. Volume scales as speed/30, so 15 gives 0.5.
            if (other.relativeVelocity.magnitude > 6 &&
                AudioDispatcher.Instance.RegisterCollision(
                    this.gameObject,
                    other.gameObject))
            {
                AudioDispatcher.Instance.DispatchShapeToShapeCollision(
                    collisionMagnitude / 30.0f,
                    ShapeMaterial.Wood,
                    ShapeMaterial.Wood);
            }
        }
        else if (other.gameObject.CompareTag("Machine"))
        {
            // Only airborne pieces are knocked back. y is forced to 5 before scaling by 3, so a
            // unit vector of (0.6,-0.8,0) becomes (1.8,15,0): always upward at 15, with each
            // horizontal part at most 3.
            if (!onGround)
            {
                DisableTrail();

                Vector3 newVelocity = UnityEngine.Random.onUnitSphere;
                newVelocity.y = 5;

                ForceImpulse(newVelocity * 3);
            }
        }
    }

    void OnCollisionExit (Collision other)
    {
        // A single flag, not a count, and it is cleared when any shape contact ends.
        if (other.gameObject.CompareTag("Shape"))
        {
            touchingOtherShape = false;

            AudioDispatcher.Instance.UnregisterCollision(
                this.gameObject, other.gameObject);
        }
    }
    
    void OnTriggerEnter (Collider other)
    {
        movingBackward = !movingBackward;
        if (other.gameObject.CompareTag("Hole")) {
            // A hole enters the list at most once, however often its trigger fires.
            if (!collidingHoles.Contains(other.gameObject.GetComponent<ObjectiveHole>())) {
                collidingHoles.Add(other.gameObject.GetComponent<ObjectiveHole>());
            }
        }
    }

    void OnTriggerExit (Collider other)
    {
        if (other.gameObject.CompareTag("Hole")){
            collidingHoles.Remove(other.gameObject.GetComponent<ObjectiveHole>());
        }
    }

    protected override void FixedUpdate() 
    {
        base.FixedUpdate();

        bool eraseColliderList = false;
        // Only horizontal distance counts, and it is compared as a squared magnitude, so
        // ShapeToHoleDistance is in squared units. At most one hole is handled per step because of
        // the breaks.
        foreach(ObjectiveHole hole in collidingHoles.Distinct().ToList()){
            Vector3 difference = hole.transform.position-base.gameObject.transform.position;
            difference.y = 0;
            if(!changingShape && difference.sqrMagnitude < GameLogicConstants.ShapeToHoleDistance){
                // Matching looks at shape only. A wrong colour still drops the piece in, then
                // respawns it below.
                if (hole.shape == shape)
                {
                    dragAudioSource.Stop();

                    explosionShapePulse.gameObject.SetActive(false);
                    explosionCounter = 0;

                    // Drops the piece out of the ground plane: height unlocked, layer 12, drag
                    // ended, velocity zeroed, then a 0.1 second linear tween to the hole's x and z
                    // with the current height kept.
                    UnfreezeHeight();

                    SetToFreefallLayer();
                    InDrag = false;
                    rigidBody.velocity = Vector3.zero;

                    Vector3 centering = transform.position;
                    centering.x = hole.transform.position.x;
                    centering.z = hole.transform.position.z;
                    iTween.MoveTo(this.gameObject, iTween.Hash(
                        "position", centering,
                        "time", 0.1f,
                        "EaseType", iTween.EaseType.linear));

                    UnparentTrail();

                    // The piece falls for half a second before Respawn lifts it above its start.
                    // The hole stays incomplete, and no mastery is recorded.
                    if (color != hole.color)
                    {
                        this.Invoke("Respawn", 0.5f);
                        eraseColliderList = true;
                        break;
                    }

                    // Mastery and feedback audio follow the mode: Colors records colour, Shapes
                    // records shape, Tunnel records both, and Practice records whichever its
                    // sub-mode selects.
                    switch (ShapeAndColorGameManager.Instance.currentGameMode)
                    {
                        case GameModes.Colors:
                            AccountManager.Instance.CurrentKid.state.IncrementColorMastery(color);
                            AudioDispatcher.Instance.DispatchColorAudio(color);
                            break;
                        case GameModes.Shapes:
                            AccountManager.Instance.CurrentKid.state.IncrementShapeMastery(shape);
                            AudioDispatcher.Instance.DispatchShapeAudio(shape);
                            break;
                        case GameModes.Tunnel:
                            AccountManager.Instance.CurrentKid.state.IncrementColorMastery(color);
                            AccountManager.Instance.CurrentKid.state.IncrementShapeMastery(shape);
                            AudioDispatcher.Instance.DispatchShapeAndColorAudio(shape, color);
                            break;
                        case GameModes.Practice:
                            if (GameModeStateManager.Instance.currentPracticeMode == PracticeMode.Color){
                                AccountManager.Instance.CurrentKid.state.IncrementColorMastery(color);
                                AudioDispatcher.Instance.DispatchColorAudio(color);
                            } else {
                                AccountManager.Instance.CurrentKid.state.IncrementShapeMastery(shape);
                                AudioDispatcher.Instance.DispatchShapeAudio(shape);
                            }
                            break;
                    }

                    // placedInCorrectHole ends the moving behaviour and exploding false ends the
                    // countdown, before the manager checks whether the level is done.
                    hole.holeCompleted = true;
                    placedInCorrectHole = true;
                    eraseColliderList = true;
                    exploding = false;
                    ShapeAndColorGameManager.Instance.LastCorrectFallenShape = this;
                    ShapeAndColorGameManager.Instance.CheckForLevelCompletion(hole);
                    break;
                }
            }
        }

        if (eraseColliderList) {
            collidingHoles.Clear();
        }

        if (onGround)
        {
            if (!dragAudioSource.isPlaying)
            {
                dragAudioSource.Play();
            }

            // Drag sound grows with speed: 50 units per second gives volume 0.5. Particle trails
            // emit a random rate between 0 and ten times the speed.
            dragAudioSource.volume = rigidBody.velocity.magnitude * 0.01f;
            if (shapesTrail != null  && shapesTrail.CompareTag("TrailWithParticles"))
            {
                var trailParticles = shapesTrail.GetComponentInChildren<ParticleSystem>();
                var trailParticlesEmission = trailParticles.emission;
                trailParticlesEmission.rateOverTime = UnityEngine.Random.Range(0, rigidBody.velocity.magnitude*10);
            }
        } else {
            dragAudioSource.volume = 0;
            DisableTrail();
        }

        if (!InDrag && onGround)
        { 
            // Ground friction: speed is multiplied by 0.975 each physics step, so after 28 steps
            // it is about half (0.975^28 ≈ 0.49). Moving shapes have their velocity overwritten
            // further down in the same step.
            rigidBody.velocity = 0.975f * rigidBody.velocity;
        }

        // The countdown runs only while grounded, not fading, not placed this step, and while the
        // manager reports no minigame.
        if ( exploding && onGround && !changingShape && !eraseColliderList
            && !ShapeAndColorGameManager.Instance.GetMinigameStatus()){
            
            explosionCounter += Time.deltaTime;

            var pulseParticlesEmission = explosionShapePulse.emission;
            // Advances the pulse by an extra amount that grows with progress. Halfway through, it
            // adds 1.5 times the step time, so the pulse speeds up toward the explosion.
            explosionShapePulse.time += Time.deltaTime*(explosionCounter/GameLogicConstants.ShapeExplosionTime)*3;

            if(explosionCounter >= GameLogicConstants.ShapeExplosionTime){
                UnparentTrail();
                ExplodeShape();
            }
        }

        if (!InDrag && onGround && moving & !placedInCorrectHole)
        {
            HandleMovingShapesDirections();
        }
    }

    /// <summary>
    /// Reached from a wrong-colour drop through Invoke and from the end of an explosion fade.
    /// Restores collision layer 9, clears hole contacts, drops the piece from 14 units above its
    /// respawn point with height unlocked, and makes it visible again.
    /// </summary>
    void Respawn()
    {
        ShapeAndColorGameManager.Instance.ShapeRespawning(this.gameObject);
        InDrag = false;
        explosionShapePulse.gameObject.SetActive(false);
        collidingHoles.Clear();
        GetComponent<Rigidbody>().velocity = Vector3.zero;

        this.SetToCollisionLayer();

        Vector3 positionWithHeightOffset = initialPosition;
        positionWithHeightOffset.y += 14;
        UnfreezeHeight();
        transform.position =  positionWithHeightOffset;
        explosionCounter = 0;

        shapeMeshRenderer.materials[0].SetFloat("_AlphaMask", 1f);
    }

    /// <summary>
    /// Sets the velocity directly each grounded step: 4 along one axis, or (2,0,±2) on the
    /// diagonals, about 2.83. The sign is flipped while movingBackward is true.
    /// </summary>
    void HandleMovingShapesDirections()
    {
        Vector3 newVelocity = Vector3.zero;

        switch (movementDirection)
        {
            case MovingShapeDirection.horizontal:
                newVelocity = new Vector3(4, 0, 0);
                break;
            case MovingShapeDirection.vertical:
                newVelocity = new Vector3(0, 0, 4);
                break;
            case MovingShapeDirection.bottomLeftToTopRight:
                newVelocity = new Vector3(2, 0, 2);
                break;
            case MovingShapeDirection.topLeftToBottomRight:
                newVelocity = new Vector3(2, 0, -2);
                break;
        }

        if (movingBackward)
        {
            newVelocity.Scale(new Vector3(-1,-1, -1));
        }

        rigidBody.velocity = newVelocity;
    }

    /// <summary>
    /// Rotation stays frozen in both states; only the Y position lock toggles with onGround.
    /// </summary>
    void FreezeHeight()
    {
        rigidBody.constraints = RigidbodyConstraints.FreezeRotation
            | RigidbodyConstraints.FreezePositionY;

        EnableTrail();
        onGround = true;
    }

    void UnfreezeHeight()
    { 
        rigidBody.constraints = RigidbodyConstraints.FreezeRotation;
        onGround = false;
    }

    public void EnableTrail()
    {
        if (shapesTrail != null)
        {
            shapesTrail.SetActive(true);
        }
    }

    void DisableTrail()
    {
        if (shapesTrail != null)
        {
            shapesTrail.SetActive(false);
        }
    }

    /// <summary>
    /// The box-bounds child and everything under it keep their layer. The layer numbers come from
    /// SetToCollisionLayer and SetToFreefallLayer.
    /// </summary>
    void SetLayerRecursively(GameObject obj, int newLayer)
    {
        if (null == obj)
        {
            return;
        }
        obj.layer = newLayer;
        foreach (Transform child in obj.transform)
        {
            if (null == child)
            {
                continue;
            }
            if(child.gameObject == this.shapeBoxBounds.gameObject){
                continue;
            }
            SetLayerRecursively(child.gameObject, newLayer);
        }
    }

    IEnumerator Lock(float delay){
        yield return Yielders.Get(delay);
        this.IsLock = true;
    }

    IEnumerator Unlock(float delay){
        yield return Yielders.Get(delay);
        this.IsLock = false;
    }
}
