/*
 * Drives one player from Input System callbacks. The move, shoot and dash handlers store input or
 * start timed states, and the bomb handler drops a bomb immediately. Update moves the
 * CharacterController and fires while the shoot stick is held and the cooldown allows. Dash and
 * knockback multiply playerSpeed and override movementInput for a short coroutine, then divide the
 * speed back and restore the last stick value. Position jumps go through Teleport. At Start the
 * player takes its material and spawn point from PlayerSpawn by input index and registers with
 * MySceneManager.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
public class PlayerController : MonoBehaviour
{
    [SerializeField]
    private GameObject proyectile;
    [SerializeField]
    private GameObject bomb;
    [SerializeField]
    private float playerSpeed = 40f;
    [SerializeField]
    private float proyectileSpeed;
    [SerializeField]
    private float shootSpeed = 0.25f;
    [SerializeField]
    private float dashDuration = 0.1f;
    [SerializeField]
    private float dashMultiplier = 8;
    [SerializeField]
    private float knockBackDuration = 0.1f;
    [SerializeField]
    private float knockBackMultiplier = 2;
    public bool bombsEnable = true;

    private Vector3 newPosition;
    private bool shootEnable = true;
    private bool dashEnable = true;
    private bool teleport = false;
    public bool dashing = false;
    private bool knockBack = false;
    private bool knockBackMove;
    private Vector2 movementInput;
    private Vector2 stickInput;
    private Vector2 shootInput;
    private Vector2 dashInput;
    private bool bombInput;
    private CharacterController controller;
    private int playerIndex;

    private void Awake()
    {
        // This index selects the player's material, spawn position, projectile colour and bomb
        // colour from PlayerSpawn.
        playerIndex = gameObject.GetComponent<UnityEngine.InputSystem.PlayerInput>().playerIndex;
    }
    void Start()
    {
        gameObject.GetComponent<MeshRenderer>().material = PlayerSpawn.instance.GetPlayerMaterial(playerIndex);
        controller = gameObject.GetComponent<CharacterController>();

        // Registering here lets Entrance, the enemies and CheckGameOver find this player.
        MySceneManager.instance.players.Add(this);

        newPosition = PlayerSpawn.instance.GetPosition(playerIndex);
        Teleport();
    }

    public void OnMove(UnityEngine.InputSystem.InputAction.CallbackContext context)
    {
        // Stick input is ignored during dash and knockback so they keep their forced direction;
        // it is kept so that a stick held through them moves the player when they end.
        stickInput = context.ReadValue<Vector2>();
        if (!dashing && !knockBack)
        {
            movementInput = stickInput;
        }
    }
    public void OnShoot(UnityEngine.InputSystem.InputAction.CallbackContext context)
    {
        shootInput = context.ReadValue<Vector2>();
    }

    public void OnBomb(UnityEngine.InputSystem.InputAction.CallbackContext context)
    {
        // UseBomb drops a bomb only while bombInput is set and clears it afterwards.
        bombInput = context.action.triggered;

        if (bombsEnable)
        {
            UseBomb();
        }
    }


    public void OnDash(UnityEngine.InputSystem.InputAction.CallbackContext context)
    {
        if (gameObject.active && !dashing && dashEnable && !knockBack)
        {
            dashInput = context.ReadValue<Vector2>();

            if (dashInput != Vector2.zero)
            {
                // The speed is multiplied here and divided back in Dash, for example 40 × 8 = 320
                // for the 0.1 s dash and then 40 again. An overlapping knockback multiplies and
                // divides by its own factor, so the factors cancel out.
                playerSpeed *= dashMultiplier;
                movementInput = dashInput;
                dashing = true;
                dashEnable = false;
                StartCoroutine(Dash());
            }
        }
    }
    IEnumerator Dash()
    {
        yield return new WaitForSeconds(dashDuration);
        dashing = false;
        playerSpeed /= dashMultiplier;
        movementInput = stickInput;
        // dashEnable stays false for another 0.5 s, so a new dash can start no sooner than 0.6 s
        // after the last one with the defaults.
        yield return new WaitForSeconds(0.5f);
        dashEnable = true;
    }
    void Shoot()
    {
        if (gameObject.active)
        {
            // The projectile spawns offset by the raw shoot stick vector in X and Z, and that
            // vector also becomes its direction. A half-tilted stick at (0.5, 0) spawns it 0.5
            // units to the side, and it flies at half speed.
            var shoot = Instantiate(proyectile, new Vector3(this.transform.position.x + shootInput.x, this.transform.position.y, this.transform.position.z + shootInput.y), this.transform.rotation);
            shoot.GetComponent<ProyectileMovement>().SetShoot(shootInput, proyectileSpeed, playerIndex);
            // ShootDealy keeps Update from firing again for shootSpeed seconds, 0.25 by default.
            StartCoroutine(ShootDealy());
        }
    }

    void UseBomb()
    {
        if (bombInput && gameObject.active)
        {
            var bombI = Instantiate(bomb, this.transform.position, bomb.transform.rotation);
            bombI.GetComponent<BombBehaviour>().ActivateBomb(playerIndex);
            bombInput = false;
        }
    }

    void Update()
    {
        if (!teleport)
        {
            Move();
            // Because firing is checked every frame, holding the shoot stick repeats shots at the
            // cooldown rate.
            if (shootInput != Vector2.zero && shootEnable)
            {
                Shoot();
            }
        }else
        {
            // A pending jump from PlayerTranslate replaces movement and shooting for that frame.
            Teleport();
        }
    }

    void Teleport()
    {
        // The CharacterController is disabled while the position is set because an enabled
        // controller can override a direct transform change.
        controller.enabled = false;
        this.transform.position = newPosition;
        teleport = false;
        controller.enabled = true;
    }

    void Move()
    {
        Vector3 movement = new Vector3(movementInput.x, 0f, movementInput.y);
        controller.Move(movement * Time.deltaTime * playerSpeed);
    }

    IEnumerator ShootDealy()
    {
        shootEnable = false;
        yield return new WaitForSeconds(shootSpeed);
        shootEnable = true;
    }

    public void PlayerTranslate(Vector3 nextPosition)
    {
        // The jump is applied in the next Update, which calls Teleport.
        newPosition = nextPosition;
        teleport = true;
    }

    public void KnockBack(Vector2 knockbackDirection)
    {
        if (!knockBack)
        {
            knockBack = true;
            // Enemies pass their forward X and Z here. Bullets pass zero, which holds the player
            // still for the knockback while still dealing damage.
            movementInput = knockbackDirection;
            playerSpeed *= knockBackMultiplier;
            // Knockback first snaps the player to Y = 0 through Teleport.
            newPosition = new Vector3(this.transform.position.x, 0, this.transform.position.z);
            Teleport();
            StartCoroutine(KnockBackAction());
        }
    }

    IEnumerator KnockBackAction()
    {
        // Damage is taken once per knockback, 25 health through PlayerHealth. The !knockBack guard
        // means further hits within knockBackDuration do nothing.
        GetComponent<PlayerHealth>().Damage();
        yield return new WaitForSeconds(knockBackDuration);
        knockBack = false;
        playerSpeed /= knockBackMultiplier;
        movementInput = stickInput;
    }
}
