/*
 * Wanders a character around a centre point as a loop of idle and move actions timed by
 * _ActionTimer. While in Move, Update shifts the object and mirrors it to face its travel, and it
 * calls NextAction when the timer runs out. SetAroundCenter supplies the centre.
 */
using UnityEngine;
using System;

using Random = UnityEngine.Random;

public class Role : MonoBehaviour
{
    public Animator _RoleAnimator;

    private Vector2 _CenterPosition;
    private Vector2 _MoveDistancePerSecond;

    private float _ActionTimer;

    public float _Speed = 1.0f;
    private RoleActionType _MoveType;


    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if(_MoveType == RoleActionType.Move)
        {
            var curPos = this.gameObject.transform.position;
            var speed = _MoveDistancePerSecond * Time.deltaTime;
            this.gameObject.transform.position = new Vector3(curPos.x + speed.x , curPos.y + speed.y , curPos.y+speed.y);

            if (_MoveDistancePerSecond.x < 0 &&this.gameObject.transform.localScale.x > 0 || _MoveDistancePerSecond.x > 0 && this.gameObject.transform.localScale.x < 0)
            {
                this.gameObject.transform.localScale = new Vector3(-this.gameObject.transform.localScale.x, this.gameObject.transform.localScale.y, this.gameObject.transform.localScale.z);

            }
        }

        // The timer starts at 0, so the first frame already calls NextAction.
        if(_ActionTimer >= 0)
        {
            _ActionTimer -= Time.deltaTime;
            if(_ActionTimer <= 0)
            {
                NextAction();
            }
        }
    }


    void NextAction()
    {
        // A zero centre counts as unset, so the role only idles until SetAroundCenter gives
        // another point; otherwise about 40% of actions idle and 60% move.
        if(_CenterPosition == Vector2.zero)
        {
            SetIdle();
        }
        else if(Random.value > 0.6f)
        {
            SetIdle();
        }
        else
        {
            SetMoveAround();
        }
    }

    void SetIdle()
    {
        _MoveType = RoleActionType.Idle;
        _ActionTimer = Random.Range(1f, 10f);
        _RoleAnimator.SetInteger("State", 0);
    }

    void SetMoveAround()
    {
        _MoveType = RoleActionType.Move;
        var targetPos = _CenterPosition + new Vector2(Random.Range(-1.5f, 1.5f), Random.Range(-0.3f, 0.3f));
        var dif = targetPos - new Vector2(this.gameObject.transform.position.x ,this.gameObject.transform.position.y);
        var dist = dif.magnitude;
        _MoveDistancePerSecond = dif.normalized*_Speed;
        // The move lasts distance over speed so it ends near the target: an offset of (3,4) at
        // speed 1 gives a velocity of (0.6,0.8) for 5 seconds.
        _ActionTimer = dist / _Speed;

        _RoleAnimator.SetInteger("State", 1);
    }

    public void SetAroundCenter(Vector2 pos)
    {
        _CenterPosition = pos;
    }
}
