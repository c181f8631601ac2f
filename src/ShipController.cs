/*
 * Creates a ship view at a given transform and fires support ammunition from it. The constructor
 * finds cannonball and harpoon templates among the view's children, hides them, and pre-builds
 * five cannonball projectiles. UseSupport plays the attack and launches either one harpoon or one
 * cannonball per ammo count, and DoUpdate advances every launched projectile each frame.
 */
using UnityEngine;

public class ShipController
{
	private readonly ShipView _view;
	private readonly Animation _anims;
	private readonly AmmoView _cannonBall;
	private readonly AmmoView _harpoon;
	private AmmoController _harpoonArrow;
	private readonly System.Collections.Generic.List<AmmoController> _bullets = new System.Collections.Generic.List<AmmoController>();

	public ShipController( UserData.UserShip ship, Transform pos )
	{
		_view = ShipStorage.Instance.Instantiate( ship.GetPrefub() );
		if ( _view != null )
		{
			_view.gameObject.SetActive( true );
			_view.transform.position = pos.position;
			_view.transform.rotation = pos.rotation;
			_anims = _view.GetComponentInChildren<Animation>();
			_cannonBall = Helper.GetChild<AmmoView>( _view.gameObject, "cannonball0" );
			if(_cannonBall != null)
			{
				_bullets.Add( new AmmoController( _cannonBall ) );
				// The pool starts at five and grows in UseSupport when AmmoCount is larger.
				while ( _bullets.Count < 5 )
					_bullets.Add(new AmmoController(_cannonBall));
				_cannonBall.gameObject.SetActive( false );
			}

			_harpoon = Helper.GetChild<AmmoView>( _view.gameObject, "harpoon" );
			if ( _harpoon != null )
				_harpoon.gameObject.SetActive( false );
		}
	}

	public ShipView View { get { return _view; } }

	public void UseSupport( Vector3 target, SupportController support, System.Collections.Generic.List<BattleImpact> impacts, AudioClip shot, AudioClip hit )
	{
		_anims.Play( "attack" );
		_anims.PlayQueued( "idle" );
		_view.PlaySound( shot );
		_view.PlayFx( support.Model.FxType, 3, 0.3f );
		// Without a cannonball child only a harpoon can be fired; the animation, sound and effect
		// above still play.
		if ( _cannonBall == null && ( support.Model.BulletPrefab != "harpoon" || _harpoon == null ) )
			return;
		if ( support.Model.BulletPrefab == "harpoon" && _harpoon != null )
		{
			// The harpoon aims 0.8 above the target point.
			target.y += 0.8f;
			_harpoonArrow = new AmmoController( _harpoon );
			_harpoonArrow.DoRun( target, support.Model.BulletSpeed, 0.3f, support.Model.TrajectoryType, hit );
		}
		else
		{
			for (int i = 0; i < support.Model.AmmoCount; i++)
			{
				if ( i >= _bullets.Count )
				{
					_bullets.Add(new AmmoController(_cannonBall));
				}
				// With Damage above zero, shot i reads impact 2i, otherwise impact i; an impact
				// with AoE damage redirects the ball to its AoE center. Shots launch 0.2 seconds
				// apart starting at 0.1, and only the first gets true as the last argument.
				var j = support.Model.Damage > 0 ? 2 : 1;
				if ( impacts.Count > i * j && impacts[ i * j ].AoeDamage > 0 )
					_bullets[i].DoRun( impacts[i * j].AoeCenter, support.Model.BulletSpeed, i * 0.2f + 0.1f, support.Model.TrajectoryType, hit, i == 0 );
				else
					_bullets[i].DoRun( target, support.Model.BulletSpeed, i * 0.2f + 0.1f, support.Model.TrajectoryType, hit, i == 0 );
			}
		}
	}

	public void DoUpdate()
	{
		foreach (var ammo in _bullets)
			ammo.DoUpdate();
		if (_harpoonArrow != null)
			_harpoonArrow.DoUpdate();
	}

	public Vector3 Position
	{
		get { return _view.transform.position; }
	}
}
