/*
 * Fires a gun's projectile, muzzle flash, ejected shell and sound, and tracks an ammo count with a
 * timed reload. shoot is called once per shot with an mgGun. When ammo is empty and the shooter is
 * the local client, it calls reload, which zeroes ammo and schedules refillAmmo two seconds later
 * to restore AmmoMax. The isReloading flag shared by those two methods stops a new reload from
 * starting before the refill. Awake must run first so the transform and AudioSource caches used by
 * the other methods are set.
 */
using System;
using UnityEngine;

namespace Zalritor {
    [RequireComponent(typeof(AudioSource))]
    public class WeaponLauncher : MonoBehaviour {
        public AudioClip reloadSnd;
        public float turboJuiceCost = 1f;
        public int cAmmo = 10; //current ammo
        public int AmmoMax = 10; //max ammo

        public GameObject projectilePrefab;
        public bool raycastFromCamera;
        public bool InfinityAmmo;
        public GameObject shellObj;
        public GameObject Muzzle;
        public GameObject[] MuzzleColors;
        public AudioClip[] gunSounds;
        public float ShellLifeTime = 4.0f; // Time it takes before shell destroyed

        float nextFireTime;
        GameObject target;
        public float recoilForceMag;
        public float shellScale = 1.5f;
        public int ShellOutForce = 300; //force applied when ejecting shells
        public float MuzzleLifeTime = 2.0f; // Time before muzzleflash is destroyed
        public float gunSoundsVol = 0.5f; // volume of the shoot sounds
        AudioSource asrc;

        //caches
        Transform tf;
        Game g;
        Collider[] entityColliders;
        bool isReloading;

        /// <summary>
        /// Guarantees an AudioSource exists and configures it as fully 3D with no Doppler pitch
        /// shift.
        /// </summary>
        private void Awake() {
            tf = transform;
            if (!asrc) {
                asrc = GetComponent<AudioSource>();
                if (!asrc) {
                    asrc = gameObject.AddComponent<AudioSource>();
                }
                asrc.dopplerLevel = 0f;
                asrc.spatialBlend = 1f;
            }
        }

        public void reload(mgGun gun) {
            // Repeated calls during the pending refill do nothing, so the refill timer is never
            // scheduled twice.
            if (isReloading) return;
            if (gun.player.soldier) gun.player.soldier.reloadGunAnim();

            isReloading = true;
            // Zeroing ammo here makes shoot fall into its reload branch until the refill, and that
            // reload call then returns at the guard.
            cAmmo = 0;
            CanvasGame.s.ammoTxt.text = string.Empty + cAmmo;
            if (reloadSnd) asrc.PlayOneShot(reloadSnd);
            // refillAmmo is invoked by its name as a string, so renaming that method would stop
            // ammo from refilling.
            Invoke("refillAmmo", 2);
        }
        void refillAmmo() {
            cAmmo = AmmoMax;
            CanvasGame.s.ammoTxt.text = string.Empty + cAmmo;
            isReloading = false;
        }

        public void shoot(mgGun gun, Vector3? dir) {
            //if no gun dont shoot
            if (gun == null) return;
            g = Game.s;
            // Converts the aim point into the fire point's local space, where z is the distance
            // ahead of the barrel and y is the vertical offset.
            var aimDir = gun.firePoint.InverseTransformPoint(gun.aimPos);
            // A shot is refused when the aim point is more than one unit behind the barrel and
            // within 0.8 vertically, so local (0, 0.5, -2) is blocked while (0, 1, -2) still
            // fires.
            if (aimDir.z < -1 && Mathf.Abs(aimDir.y) < .8f) return;

            // Infinite-ammo guns and non-client players get one round per shot, so only the local
            // client's ammo can run out.
            if (InfinityAmmo || !gun.player.isClient) cAmmo = 1;
            if (cAmmo > 0) {
                var distCamera = Vector3.Distance(tf.position, Camera.main.transform.position);
                nextFireTime = Time.time; //our nextfire = our last fire
                cAmmo--;
                if (!InfinityAmmo && gun.player == g.client) CanvasGame.s.ammoTxt.text = string.Empty + cAmmo;

                if (gun.player.isInCar && gun.player.drivingCar.turboJuice > 0f) {
                    gun.player.drivingCar.turboJuice -= turboJuiceCost;
                }
                // Index 0 is used for the blue team and index 1 for every other team.
                if (MuzzleColors.Length > 0) {
                    if (gun.player.teamName == "blue") Muzzle = MuzzleColors[0];
                    else Muzzle = MuzzleColors[1];
                }//muzzle color

                //muzzle flash
                if (Muzzle) {
                    GameObject muzzleFlash = Instantiate(Muzzle, gun.firePoint.position, transform.rotation);
                    muzzleFlash.transform.parent = gun.firePoint;
                    muzzleFlash.transform.LookAt(gun.aimPos);
                    Destroy(muzzleFlash, MuzzleLifeTime);
                }

                if (projectilePrefab) {
                    var pos = gun.firePoint.position;
                    // When the aim point is less than 0.4 ahead of the barrel, the spawn point is
                    // pulled back 0.4 along the barrel's forward direction.
                    if (aimDir.z < .4f) pos -= gun.firePoint.forward * .4f;
                    var bullet = Instantiate(projectilePrefab, pos, Quaternion.identity);
                    //set damage
                    var projectile = bullet.GetComponent<mgProjectile>();
                    if (gun.curArmControllerScript) {
                        projectile.speed = gun.curArmControllerScript.ShootSettings.bulletVelocity;
                        projectile.damage = gun.curArmControllerScript.ShootSettings.damage;
                    }
                    //is ours
                    if (gun.player == g.client || gun.player.isBot) projectile.doDamage = true;
                    if (!dir.HasValue) dir = Vector3.zero;
                    bullet.transform.LookAt(bullet.transform.position + dir.Value, Vector3.up);
                    //fire
                    projectile.fire(gun.player, bullet, raycastFromCamera && gun.player.isClient);

                    //car recoil
                    if (gun.player.isInCar) gun.player.drivingCar.rb.AddForce(-bullet.transform.forward * recoilForceMag, ForceMode.Impulse);

                    if (projectile.rb != null) {
                        //ignore entity
                        var c = projectile.rb.GetComponent<Collider>();
                        // The bullet ignores every enabled collider of the shooter's current
                        // entity, so it cannot hit its own shooter.
                        foreach (var item in projectile.player.curEntity.colliders) {
                            if (item.enabled) Physics.IgnoreCollision(c, item);
                        }
                    }
                }
                //shell
                if (shellObj && distCamera < 60f) {
                    var ejectDir = tf.up + tf.right;
                    GameObject shellClone = Instantiate(shellObj, tf.position+ejectDir, UnityEngine.Random.rotation);
                    shellClone.transform.localScale = new Vector3(shellScale, shellScale, shellScale);
                    var shellCloneRb = shellClone.GetComponent<Rigidbody>();
                    // Shells inherit the gun's velocity and are then pushed by twice ejectDir plus
                    // random jitter, scaled by ShellOutForce.
                    shellCloneRb.velocity = gun.rb.velocity;
                    shellCloneRb.AddForce((ejectDir * 2 + Game.getRndVector(1f)) * ShellOutForce);
                    Destroy(shellClone, ShellLifeTime);
                }
                //play shoot
                if (gunSounds.Length > 0 && asrc)
                    asrc.PlayOneShot(gunSounds[UnityEngine.Random.Range(0, gunSounds.Length)], g.sfxVol * gunSoundsVol);
            } else {//request reload
                // Only the local client reloads automatically when a shot finds no ammo.
                if (gun.player.isClient) reload(gun);
            }
        }
    }
}
