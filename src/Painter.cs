/*
 * A grid puzzle piece that the player drags to slide across the board until something stops it. A
 * press records the start point and which sides are walled in. While the pointer is held, Update
 * stretches and turns the sphere toward the drag. A release past the threshold calls Movement,
 * which scans tile by tile, updates x and y at once and tweens the piece there. onMoveComplete
 * then hands off to a collision handler, and redirect tiles and teleports call Movement again with
 * ignoreMoves set. LevelManager.instance.isMoving acts as a global lock: it is set on release and
 * cleared when the chain ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using System;

public class Painter : MonoBehaviour {
    /// <summary>
    /// Seconds of tween per tile slid; a 3-tile slide lasts 0.24 s.
    /// </summary>
    float speed = 0.08f;
    /// <summary>
    /// Screen-pixel distance a drag must exceed to count as a move; shorter drags are treated as a
    /// tap.
    /// </summary>
    float MoveThreshold = 50;
    [HideInInspector]
    public bool mixed;
    /// <summary>
    /// Colour code passed to LevelManager.FindColor; CollidePainter also reads the other piece's
    /// value to work out the merged colour.
    /// </summary>
    int color;
    [HideInInspector]
    public int x, y;

    /// <summary>
    /// Unit step of the latest Movement call; Update uses it to face the sphere while sliding, and
    /// TeleportMove uses it to carry on after a teleport.
    /// </summary>
    int lastXMove, lastYMove;
    /// <summary>
    /// Incoming directions recorded along one chain of rebound or one-way redirects; both lists
    /// reset whenever the player starts a fresh move.
    /// </summary>
    List<string> MobiusRebound = new List<string>();
    List<string> MobiusOneway = new List<string>();

    /// <summary>
    /// Pointer position at press, in screen pixels.
    /// </summary>
    Vector2 StartPos;

    /// <summary>
    /// Per-piece flag; the board-wide lock is LevelManager.instance.isMoving.
    /// </summary>
    bool isMoving;
    /// <summary>
    /// isDown lasts from press to release; isDead stops a piece from popping twice.
    /// </summary>
    bool isDown, isDead;

    /// <summary>
    /// Yaw that Update turns the sphere toward while PaintDeform reports a rebound deform;
    /// reboundComplete sets it.
    /// </summary>
    private int reboundDirection;
    /// <summary>
    /// Last rounded drag direction; Update moves the Rotator pivot only when this changes.
    /// </summary>
    private Vector2 CurrDirection;
    /// <summary>
    /// Rotator is the pivot that gets scaled to stretch the sphere, and Sphere is the mesh under
    /// it.
    /// </summary>
    private Transform Rotator;
    private Transform Sphere;

    /// <summary>
    /// Sides found blocked at press time; Update skips the stretch preview toward these sides.
    /// </summary>
    List<string> AdjacentBlocks;

    [HideInInspector]
    public float TweenFloat;

    /// <summary>
    /// Must run before any other method, because it looks up Rotator and Sphere and SetColor
    /// already needs Sphere.
    /// </summary>
    public void Setup(int _x, int _y, int _color) {
        Rotator = transform.Find("Rotator");
        Sphere = Rotator.Find("Sphere_007");
        
        x = _x;
        y = _y;

        SetColor(_color);
    }

    /// <summary>
    /// With doMix, the first mix plays an elastic grow to full scale, sets the big face and bursts
    /// particles. Codes 23, 34 and 24 mark the piece mixed at once and snap it to full scale, with
    /// no burst unless doMix is set.
    /// </summary>
    public void SetColor(int c, bool doMix = false) {
        if (!mixed && doMix) {
            mixed = true;
            transform.DOScale(Vector3.one, 1).SetEase(Ease.OutElastic);
        }
        if (c == 23 || c == 34 || c == 24) {
            mixed = true;
            transform.localScale = Vector3.one;
        }

        color = c;
        Sphere.GetComponent<Renderer>().material.color = LevelManager.instance.FindColor(c);

        if (mixed)
            MixFace();
        
        // The particle burst plays only when a mix happens now, not when a piece is set up already
        // mixed.
        if (mixed && doMix)
            MixExplode();
    }

    /// <summary>
    /// Changes the colour code at once but fades the material over 0.5 s; onMoveComplete uses it
    /// for paint grates.
    /// </summary>
    void LerpColor(int c) {
        color = c;
        Color from = LevelManager.instance.FindColor(c);
        
        Sphere.GetComponent<Renderer>().material.DOColor(from, 0.5f).SetEase(Ease.OutCubic);
    }

    /// <summary>
    /// CollideExit and CollideTarpit call OnDisable directly to drop these handlers before the
    /// piece is deactivated.
    /// </summary>
    void OnEnable() {
        GetComponent<tk2dUIItem>().OnDownUIItem += HandleDown;
        GetComponent<tk2dUIItem>().OnReleaseUIItem += HandleRelease;
    }

    void OnDisable() {
        GetComponent<tk2dUIItem>().OnDownUIItem -= HandleDown;
        GetComponent<tk2dUIItem>().OnReleaseUIItem -= HandleRelease;
    }

    /// <summary>
    /// Ignored while any move is running. Raises the piece to height 1.5 as press feedback, and
    /// HandleRelease sets it back to 1.
    /// </summary>
    void HandleDown(tk2dUIItem clickedItem) {
        if (LevelManager.instance.isMoving)
            return;

        SoundManager.PlaySound("Blop-Tap");

        transform.localPosition = new Vector3(transform.localPosition.x, 1.5f, transform.localPosition.z);

        // Rebuilt on every press because blockers can be switched on or off between moves.
        AdjacentBlocks = new List<string>();
        if (FindAdjacent(1, 0)) AdjacentBlocks.Add("Right");
        if (FindAdjacent(-1, 0)) AdjacentBlocks.Add("Left");
        if (FindAdjacent(0, 1)) AdjacentBlocks.Add("Up");
        if (FindAdjacent(0, -1)) AdjacentBlocks.Add("Down");

        StartPos = Input.mousePosition;

        // Stops any Rotator tween left from the last release, such as the scale-back, so Update
        // can drive the Rotator.
        Rotator.DOKill();
        isDown = true;
    }

    /// <summary>
    /// True when the neighbouring tile at (dx, dy) is named Wall or holds an enabled Blocker; other
    /// tiles, and other painters, do not count.
    /// </summary>
    bool FindAdjacent(int dx, int dy) {
        TileData t = LevelManager.instance.tileMap[x + dx, y + dy];

        if (t.obj.name == "Wall")
            return true;

        if (t.obj.GetComponent<Blocker>() && t.obj.GetComponent<Blocker>().isEnabled)
            return true;

        return false;
    }

    /// <summary>
    /// Runs only after a matching press. It takes the global lock first, so the tap branch below
    /// has to release it again.
    /// </summary>
    void HandleRelease(tk2dUIItem clickedItem) {
        if (LevelManager.instance.isMoving)
            return;

        if (!isDown)
            return;

        LevelManager.instance.isMoving = true;
        isMoving = true;
        isDown = false;
        transform.localPosition = new Vector3(transform.localPosition.x, 1f, transform.localPosition.z);

        CurrDirection = Vector2.zero;

        Rotator.DOKill();
        Rotator.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack);

        // Find distance
        float distance = Vector2.Distance(StartPos, Input.mousePosition);

        // A short drag counts as a tap: the piece drops back and no move is made.
        if (distance < MoveThreshold) {
            SoundManager.PlaySound("Blop-Drop");
            LevelManager.instance.isMoving = false;
            isMoving = false;
            return;
        }


        // d is start minus current, so it points against the drag; the signs are flipped in the
        // calls below. A drag of 100 px right gives d (-1,0) and Movement(1,0). A drag of 80 px
        // down gives d (0,1) and Movement(0,-1).
        Vector2 d = StartPos - new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        d.Normalize();
        d = new Vector2(Mathf.Round(d.x), Mathf.Round(d.y));

        // A 45° drag normalises to about (0.71,0.71) and rounds to (1,1), so the vertical part
        // wins and a diagonal becomes a vertical move.
        if (d.y != 0)
            Movement(0, -(int)d.y);
        else
            Movement(-(int)d.x, 0);
    }

    /// <summary>
    /// Eases the sphere yaw back toward -180 and undoes any stretch; called each frame while the
    /// drag is too short or points at a blocked side.
    /// </summary>
    void ResetPainter() {
        Sphere.localRotation = Quaternion.Lerp(Sphere.localRotation, Quaternion.Euler(Sphere.localRotation.eulerAngles.x, -180, Sphere.localRotation.eulerAngles.z), Time.deltaTime * 10);
        Rotator.localScale = new Vector3(1, 1, 1);
    }
    
    /// <summary>
    /// Four modes, tried in order: drag preview while pressed, rebound turn during a rebound
    /// deform, instant idle pose, then facing the slide direction.
    /// </summary>
    void Update() {
        if (isDown) {
            float distance = Vector2.Distance(StartPos, Input.mousePosition);

            if (distance < MoveThreshold) {
                ResetPainter();
                return;
            }

            Vector2 d = StartPos - new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            d.Normalize();
            d = new Vector2(Mathf.Round(d.x), Mathf.Round(d.y));

            // Clears x on diagonals so the preview picks the same axis that HandleRelease will
            // move along.
            if (d.y != 0)
                d.x = 0;

            // The pivot is rebuilt only on a change of direction; otherwise the stretch below
            // keeps its anchor.
            if (CurrDirection != d) {
                CurrDirection = d;

                Rotator.localPosition = Vector3.zero;
                Sphere.localPosition = Vector3.zero;
                Rotator.localScale = Vector3.one;

                if (d.y != 0)
                    if (d.y > 0) {
                        // Setting Transform.parent keeps world position, so the Sphere is
                        // detached, the Rotator is moved half a tile to one edge, and the Sphere
                        // is reattached in place. Scaling the Rotator then stretches the sphere
                        // from that edge.
                        Sphere.parent = this.transform;
                        Rotator.localPosition = new Vector3(0, 0, 0.5f);
                        Sphere.parent = Rotator;
                    } else {
                        Sphere.parent = this.transform;
                        Rotator.localPosition = new Vector3(0, 0, -0.5f);
                        Sphere.parent = Rotator;
                    }
                else if (d.x > 0) {
                    Sphere.parent = this.transform;
                    Rotator.localPosition = new Vector3(0.5f, 0, 0);
                    Sphere.parent = Rotator;
                } else {
                    Sphere.parent = this.transform;
                    Rotator.localPosition = new Vector3(-0.5f, 0, 0);
                    Sphere.parent = Rotator;
                }
            }

            // Stretch per pixel of drag; a 200 px drag scales that axis to 1.2.
            float s = 0.001f;

            if (d.y != 0) {
                if (d.y > 0) {
                    // d.y above zero means the pointer moved down the screen, so the Down side is
                    // checked.
                    if (!AdjacentBlocks.Contains("Down")) {
                        Sphere.localRotation = Quaternion.Lerp(Sphere.localRotation, Quaternion.Euler(Sphere.localRotation.eulerAngles.x, 180, Sphere.localRotation.eulerAngles.z), Time.deltaTime * 10);
                        Rotator.localScale = new Vector3(1, 1, 1 + distance * s);
                    } else {
                        ResetPainter();
                    }
                } else {
                    if (!AdjacentBlocks.Contains("Up")) {
                        Sphere.localRotation = Quaternion.Lerp(Sphere.localRotation, Quaternion.Euler(Sphere.localRotation.eulerAngles.x, 0, Sphere.localRotation.eulerAngles.z), Time.deltaTime * 10);
                        Rotator.localScale = new Vector3(1, 1, 1 + distance * s);
                    } else {
                        ResetPainter();
                    }
                }
            } else {
                if (d.x > 0) {
                    if (!AdjacentBlocks.Contains("Left")) {
                        Sphere.localRotation = Quaternion.Lerp(Sphere.localRotation, Quaternion.Euler(Sphere.localRotation.eulerAngles.x, -90, Sphere.localRotation.eulerAngles.z), Time.deltaTime * 10);
                        Rotator.localScale = new Vector3(1 + distance * s, 1, 1);
                    } else {
                        ResetPainter();
                    }
                } else {
                    if (!AdjacentBlocks.Contains("Right")) {
                        Sphere.localRotation = Quaternion.Lerp(Sphere.localRotation, Quaternion.Euler(Sphere.localRotation.eulerAngles.x, 90, Sphere.localRotation.eulerAngles.z), Time.deltaTime * 10);
                        Rotator.localScale = new Vector3(1 + distance * s, 1, 1);
                    } else {
                        ResetPainter();
                    }
                }
            }
        } else if (Sphere.GetComponent<PaintDeform>().isReboundDeforming) {
            Sphere.localRotation = Quaternion.Lerp(Sphere.localRotation, Quaternion.Euler(Sphere.localRotation.eulerAngles.x, reboundDirection, Sphere.localRotation.eulerAngles.z), Time.deltaTime * 20);
         } else if (!isMoving) {
            Sphere.localRotation = Quaternion.Euler(Sphere.localRotation.eulerAngles.x, -180, Sphere.localRotation.eulerAngles.z);
        } else if (lastXMove > 0) {
            Sphere.localRotation = Quaternion.Lerp(Sphere.localRotation, Quaternion.Euler(Sphere.localRotation.eulerAngles.x, 90, Sphere.localRotation.eulerAngles.z), Time.deltaTime * 10);
        } else if (lastXMove < 0) {
            Sphere.localRotation = Quaternion.Lerp(Sphere.localRotation, Quaternion.Euler(Sphere.localRotation.eulerAngles.x, -90, Sphere.localRotation.eulerAngles.z), Time.deltaTime * 10);
        } else if (lastYMove > 0) {
            Sphere.localRotation = Quaternion.Lerp(Sphere.localRotation, Quaternion.Euler(Sphere.localRotation.eulerAngles.x, 0, Sphere.localRotation.eulerAngles.z), Time.deltaTime * 10);
        } else if (lastYMove < 0) {
            Sphere.localRotation = Quaternion.Lerp(Sphere.localRotation, Quaternion.Euler(Sphere.localRotation.eulerAngles.x, 180, Sphere.localRotation.eulerAngles.z), Time.deltaTime * 10);
        }
    }

    /// <summary>
    /// Walks t = 1, 2, … along (dX, dY) until a painter or a tile stops it. It leaves t as the
    /// number of tiles actually travelled and x, y at the stop cell, then tweens that offset.
    /// ignoreMoves marks chained moves from redirects and teleports: they play no move sound, add
    /// no move to the count and keep the redirect history.
    /// </summary>
    void Movement(int dX = 0, int dY = 0, bool ignoreMoves = false) {
        // A zero step ends the move at once and clears the lock through onMoveComplete.
        if (dX == 0 && dY == 0) {
            SoundManager.PlaySound("Blop-Drop");
            onMoveComplete();
            return;
        }


        lastXMove = dX;
        lastYMove = dY;

        string direction = "";

        if (dX > 0)
            direction = "Right";
        if (dX < 0)
            direction = "Left";
        if (dY > 0)
            direction = "Up";
        if (dY < 0)
            direction = "Down";

        int t = 1;
        bool brk = false;
        bool collidedExit = false;
        bool collidedTarpit = false;
        bool collidedTeleporter = false;
        bool collidedRebound = false;
        bool collidedPainter = false;
        bool collidedOneWay = false;

        GameObject collidedObj = null;

        // The loop ends only when a case below sets brk or breaks. Floor tiles, disabled blockers,
        // exits and tarpits, and one-way tiles pointing along the move let the scan continue.
        while (!brk) {
            bool breakFor = false;

            // Painters are checked before tiles, so a piece on any tile stops the mover in front
            // of it.
            foreach(Painter p in LevelManager.instance.Painters) {
                if(p.x == x + t * dX && p.y == y + t * dY) {
                    collidedObj = p.gameObject;

                    // Steps back one so the piece stops before the obstacle. From x 2 moving right
                    // with a painter at x 5, t reaches 3 and drops to 2, and x becomes 4.
                    t--;
                    x = x + t * dX;
                    y = y + t * dY;

                    brk = true;
                    collidedPainter = true;
                    breakFor = true;

                    break;
                } 
            }

            if (breakFor)
                break;

            // Cells named Grid or PaintGrate are open floor; any other cell is inspected below.
            if (LevelManager.instance.tileMap[x + t * dX, y + t * dY].obj.name != "Grid" && LevelManager.instance.tileMap[x + t * dX, y + t * dY].obj.name != "PaintGrate") {
                if (LevelManager.instance.tileMap[x + t * dX, y + t * dY].obj.GetComponent<Blocker>()) {
                    if (LevelManager.instance.tileMap[x + t * dX, y + t * dY].obj.GetComponent<Blocker>().isEnabled) {
                        t--;
                        x = x + t * dX;
                        y = y + t * dY;

                        brk = true;

                        break;
                    }
                } else if (LevelManager.instance.tileMap[x + t * dX, y + t * dY].obj.GetComponent<Exit>()) {
                    if (LevelManager.instance.tileMap[x + t * dX, y + t * dY].obj.GetComponent<Exit>().isEnabled) {
                        collidedObj = LevelManager.instance.tileMap[x + t * dX, y + t * dY].obj;

                        t--;
                        x = x + t * dX;
                        y = y + t * dY;

                        brk = true;
                        collidedExit = true;

                        break;
                    }
                } else if (LevelManager.instance.tileMap[x + t * dX, y + t * dY].obj.GetComponent<Tarpit>()) {
                    if (LevelManager.instance.tileMap[x + t * dX, y + t * dY].obj.GetComponent<Tarpit>().isEnabled) {
                        collidedObj = LevelManager.instance.tileMap[x + t * dX, y + t * dY].obj;

                        t--;
                        x = x + t * dX;
                        y = y + t * dY;

                        brk = true;
                        collidedTarpit = true;

                        break;
                    }
                } else if (LevelManager.instance.tileMap[x + t * dX, y + t * dY].obj.GetComponent<Teleport>()) {
                    // No step back here: the piece ends on the teleport cell itself.
                    collidedObj = LevelManager.instance.tileMap[x + t * dX, y + t * dY].obj;

                    x = x + t * dX;
                    y = y + t * dY;

                    brk = true;
                    collidedTeleporter = true;

                    break;
                } else if (LevelManager.instance.tileMap[x + t * dX, y + t * dY].obj.GetComponent<Rebound>()) {
                    collidedObj = LevelManager.instance.tileMap[x + t * dX, y + t * dY].obj;

                    // The piece enters the rebound cell only if that cell maps the incoming
                    // direction; otherwise it stops one cell short.
                    if (!collidedObj.GetComponent<Rebound>().Directions.ContainsKey(direction))
                        t--;
                    x = x + t * dX;
                    y = y + t * dY;

                    brk = true;
                    collidedRebound = true;

                    break;
                } else if (LevelManager.instance.tileMap[x + t * dX, y + t * dY].obj.GetComponent<OneWay>()) {
                    collidedObj = LevelManager.instance.tileMap[x + t * dX, y + t * dY].obj;

                    // A one-way tile facing the same way is passed through; any other heading
                    // makes the piece enter it and be redirected.
                    if (collidedObj.GetComponent<OneWay>().Direction != direction) {
                        x = x + t * dX;
                        y = y + t * dY;

                        brk = true;
                        collidedOneWay = true;

                        break;
                    }
                } else {
                    t--;
                    x = x + t * dX;
                    y = y + t * dY;

                    brk = true;

                    break;
                }
            }

            t++;
        }

        // Collisions still dispatch at t 0, so a piece right next to an exit, painter or other
        // special tile interacts with it through a zero-length tween.
        if (t > 0 || collidedExit || collidedPainter || collidedTarpit || collidedTeleporter || collidedRebound || collidedOneWay) {
            // Move Painter
            if (!ignoreMoves) {
                SoundManager.PlaySound("Blop-Move");
                LevelManager.instance.TotalMoves++;

                MobiusRebound = new List<string>();
                MobiusOneway = new List<string>();
            }

            // The relative offset is t tiles and the duration is t*speed. The collision flags ride
            // along to onMoveComplete through the closure.
            transform.DOLocalMove(new Vector3(t * dX, 0, t * dY), t * speed).SetEase(Ease.InSine).SetRelative().OnComplete(()=>onMoveComplete(collidedObj, collidedExit, collidedPainter, collidedTarpit, collidedTeleporter, collidedRebound, collidedOneWay, direction));

            // The rebound turn starts at 80% of the slide time, so the deform begins before
            // arrival.
            if(collidedRebound)
                StartCoroutine(reboundComplete(t * speed * 0.8f, collidedObj, direction));
        } else {
            // Nothing moved and nothing was hit, so no move is counted.
            SoundManager.PlaySound("Blop-Drop");

            // Only chained moves pass the direction, so only they get the squish deform in
            // onMoveComplete when blocked outright.
            if (ignoreMoves)
                onMoveComplete(null, false, false, false, false, false, false, direction);
            else
                onMoveComplete(null, false, false, false, false, false, false);
        }
    }

    /// <summary>
    /// Maps the rebound tile's yaw to ±135 for the sphere turn. The yaw is cast to int, so only
    /// exact right angles match a case; any other value keeps the previous reboundDirection. The
    /// deform runs only if the tile accepted the direction.
    /// </summary>
    IEnumerator reboundComplete(float delay, GameObject obj, string direction) {
        yield return new WaitForSeconds(delay);
        
        switch ((int)obj.transform.localRotation.eulerAngles.y) {
            case 0:
                reboundDirection = 135;
                break;
            case 90:
                reboundDirection = -135;
                break;
            case 180:
                reboundDirection = 135;
                break;
            case 270:
                reboundDirection = -135;
                break;
        }

        Rebound rb = obj.GetComponent<Rebound>();
     
        if (rb.Directions.ContainsKey(direction)) {
            Sphere.GetComponent<PaintDeform>().DeformMeshRebound((int)obj.transform.localRotation.eulerAngles.y);
        } 
    }

    /// <summary>
    /// Releases both locks, then takes them again for the first matching collision flag, because
    /// that handler keeps animating or chains another move. A paint grate under the final cell
    /// recolours the piece.
    /// </summary>
    void onMoveComplete(GameObject obj = null, bool exit = false, bool painter = false, bool tarpit = false, bool teleport = false, bool rebound = false, bool oneway = false, string direction = "") {
        LevelManager.instance.isMoving = false;
        isMoving = false;

        if(obj != null) {
            if (exit) {
                LevelManager.instance.isMoving = true;
                isMoving = true;
                CollideExit(obj);
            } else if (painter) {
                LevelManager.instance.isMoving = true;
                isMoving = true;
                CollidePainter(obj);
            } else if (tarpit) {
                LevelManager.instance.isMoving = true;
                isMoving = true;
                CollideTarpit(obj);
            } else if (teleport) {
                LevelManager.instance.isMoving = true;
                isMoving = true;
                CollideTeleport(obj);
            } else if (rebound) {
                LevelManager.instance.isMoving = true;
                isMoving = true;
                CollideRebound(obj, direction);
            } else if (oneway) {
                LevelManager.instance.isMoving = true;
                isMoving = true;
                CollideOneWay(obj, direction);
            }
        }

        // x and y already hold the destination, set in Movement.
        PaintGrate p = LevelManager.instance.tileMap[x, y].obj.GetComponent<PaintGrate>();

        if(p != null) {
            SoundManager.PlaySound("Game-SprayStop");
            LerpColor(p.paintColor);
            p.transform.Find("Paint Particle").GetComponent<ParticleSystem>().Play();
        }

        // The squish plays only on plain stops that carry a direction. That covers tweened slides
        // and blocked chained moves, but not a player's move that went nowhere.
        if (!string.IsNullOrEmpty(direction)) {
            if(!exit && !painter && !tarpit && !teleport && !rebound && !oneway)
                Sphere.GetComponent<PaintDeform>().DeformMesh(direction);
        }
    }

    /// <summary>
    /// Redirects along the one-way tile's own direction. The last sound argument grows by 0.05 per
    /// recorded redirect, capped at 1.2, so the third gives 0.9. Movement is called first, and the
    /// loop check then reads the history before this direction is added.
    /// </summary>
    void CollideOneWay(GameObject obj, string direction) {
        OneWay oneway = obj.GetComponent<OneWay>();

        float p = Mathf.Clamp(0.8f + MobiusOneway.Count * 0.05f, 0, 1.2f);
        SoundManager.PlaySound("Blop-Boost", true, true, 0, 0.75f, p);

        switch (oneway.Direction) {
            case "Up":
                Movement(0, 1, true);
            break;
            case "Down":
                Movement(0, -1, true);
            break;
            case "Right":
                Movement(1, 0, true);
            break;
            case "Left":
                Movement(-1, 0, true);
            break;
        }

        string c = "";
        foreach(string s in MobiusOneway) {
            c += s;
        }

        // The history is joined into one string and searched for substrings; for example Left,
        // Right, Left gives LeftRightLeft and pops the piece.
        if (c.Contains("RightUpLeftDownRight") || c.Contains("LeftUpRightDownLeft") || c.Contains("LeftRightLeft") || c.Contains("UpDownUp")) {
            MobiusPop();
        }

        MobiusOneway.Add(direction);
        oneway.AnimateBlock(Sphere.GetComponent<Renderer>().material.color);
    }
    
    /// <summary>
    /// Directions maps an incoming direction to an outgoing one. If the tile did not accept the
    /// move, the piece stopped in front of it, so the locks are released and it just squishes.
    /// </summary>
    void CollideRebound(GameObject obj, string direction) {
        Rebound rebound = obj.GetComponent<Rebound>();

        if (rebound.Directions.ContainsKey(direction)) {
            // Starts at 0.7 and grows by 0.2 per recorded rebound, capped at 1.5, which is reached
            // at four entries.
            float p = Mathf.Clamp(0.7f + MobiusRebound.Count * 0.2f, 0, 1.5f);
            SoundManager.PlaySound("Blop-Corner", true, true, 0, 0.75f, p);

            switch (rebound.Directions[direction]) {
                case "Up":
                    Movement(0, 1, true);
                break;
                case "Down":
                    Movement(0, -1, true);
                break;
                case "Right":
                    Movement(1, 0, true);
                break;
                case "Left":
                    Movement(-1, 0, true);
                break;
            }

            string c = "";
            foreach(string s in MobiusRebound) {
                c += s;
            }

            if (c.Contains("RightUpLeftDownRight") || c.Contains("LeftUpRightDownLeft")) {
                MobiusPop();
            }

            MobiusRebound.Add(direction);
        } else {
            LevelManager.instance.isMoving = false;
            isMoving = false;
            Sphere.GetComponent<PaintDeform>().DeformMesh(direction);
        }
    }

    /// <summary>
    /// Picks the first other Teleport cell met while enumerating tileMap and moves x and y there
    /// right away. The piece then shrinks out and reappears in TeleportComplete.
    /// </summary>
    void CollideTeleport(GameObject obj) {
        transform.DOKill();

        GameObject sister = null;

        foreach(TileData tt in LevelManager.instance.tileMap) {
            if(tt.obj.GetComponent<Teleport>() && tt.obj != obj) {
                sister = tt.obj;
                this.x = tt.x;
                this.y = tt.y;
                break;
            }
        }
        
        SoundManager.PlaySound("Game-TeleportOut");
        transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack).OnComplete(()=>TeleportComplete(sister));
    }

    /// <summary>
    /// If another painter already sits on the destination, it collides with that painter instead of
    /// appearing. Otherwise it takes the sister tile's x and z, regrows to 0.9, or 1 when mixed,
    /// then carries on in the same direction.
    /// </summary>
    void TeleportComplete(GameObject obj) {
        foreach(Painter p in LevelManager.instance.Painters) {
            if(p.x == this.x && p.y == this.y && this.gameObject != p.gameObject) {
                CollidePainter(p.gameObject);
                return;
            }
        }

        Vector3 v = new Vector3(obj.transform.position.x, 1, obj.transform.position.z);

        transform.localPosition = v;
        SoundManager.PlaySound("Game-TeleportIn");

        float scale = 0.9f;

        if (mixed)
            scale = 1;

        transform.DOScale(Vector3.one * scale, 0.5f).SetEase(Ease.OutBack).OnComplete(TeleportMove);
    }

    /// <summary>
    /// Continues the slide with ignoreMoves, so the teleport does not count as an extra move.
    /// </summary>
    void TeleportMove() {
        Movement(lastXMove, lastYMove, true);
    }

    /// <summary>
    /// Input is dropped and running tweens are killed. The piece is parented to the exit and taken
    /// out of Painters, so it no longer blocks or counts. It arcs along a four-point path peaking
    /// 2.5 above a point 75% of the way, then deactivates. The exit's dead sphere takes its colour,
    /// the exit is disabled so later pieces slide through, and LevelManager checks the exits.
    /// </summary>
    void CollideExit(GameObject obj) {
        OnDisable();

        transform.DOKill();
        this.transform.parent = obj.transform;
        obj.transform.Find("Dead").Find("Sphere_007").GetComponent<Renderer>().material.color = Sphere.GetComponent<Renderer>().material.color;

        LevelManager.instance.Painters.Remove(this);

        Vector3 middle = Vector3.Lerp(transform.position, obj.transform.position, 0.75f);

        Vector3[] path = {
            transform.position,
            middle + Vector3.up * 2.5f,
            obj.transform.position + Vector3.up * 1,
            obj.transform.position
        };

        transform.DOPath(path, 0.5f, PathType.CatmullRom).SetEase(Ease.Linear).OnComplete(Deactivate);

        ParticleSystem particle = obj.transform.Find("Paint Particle").GetComponent<ParticleSystem>();

        // Works as a 0.4 s timer so the paint particle fires just before the 0.5 s hop lands.
        DOTween.To(() => TweenFloat, x => TweenFloat = x, 0, 0.4f).OnComplete(() => PaintPlay(particle));

        obj.GetComponent<Exit>().isEnabled = false;
        LevelManager.instance.CheckExits();
    }

    void PlaySoundAnim(string sfx) {
        SoundManager.PlaySound(sfx);
    }

    /// <summary>
    /// Same hop-and-vanish sequence as CollideExit, but it also makes the tarpit ooze and asks
    /// LevelManager to check tarpits.
    /// </summary>
    void CollideTarpit(GameObject obj) {
        OnDisable();

        transform.DOKill();
        this.transform.parent = obj.transform;
        obj.transform.Find("Dead").Find("Sphere_007").GetComponent<Renderer>().material.color = Sphere.GetComponent<Renderer>().material.color;

        LevelManager.instance.Painters.Remove(this);

        Vector3 middle = Vector3.Lerp(transform.position, obj.transform.position, 0.75f);

        Vector3[] path = {
            transform.position,
            middle + Vector3.up * 2.5f,
            obj.transform.position + Vector3.up * 1,
            obj.transform.position
        };

        transform.DOPath(path, 0.5f, PathType.CatmullRom).SetEase(Ease.Linear).OnComplete(Deactivate);

        ParticleSystem particle = obj.transform.Find("Paint Particle").GetComponent<ParticleSystem>();

        DOTween.To(() => TweenFloat, x => TweenFloat = x, 0, 0.4f).OnComplete(() => PaintPlay(particle));
        
        obj.GetComponent<Tarpit>().isEnabled = false;
        obj.GetComponent<Tarpit>().Ooze();
        LevelManager.instance.CheckTarpit();
    }

    /// <summary>
    /// isDead makes repeated calls harmless. LoseGame runs on LevelManager because this piece
    /// explodes and is removed from Painters.
    /// </summary>
    void MobiusPop() {
        if (isDead) return;

        isDead = true;

        LevelManager.instance.Painters.Remove(this);
        SaveManager.Pops.Value++;
        Explode(0.25f);
        LevelManager.instance.StartCoroutine(LevelManager.instance.LoseGame(true));
    }

    /// <summary>
    /// If either piece is mixed, both are removed and the game is lost. Otherwise the mover merges
    /// into the other piece. Codes 2 and 3 give 7, 3 and 4 give 6, and 2 and 4 give 5, in either
    /// order. Any other pair keeps the hit piece's colour and also counts as a cannibal, so 3
    /// hitting 2 gives 7, while 3 hitting 3 stays 3.
    /// </summary>
    void CollidePainter(GameObject obj) {
        if (obj.GetComponent<Painter>().mixed || mixed) {
            if (isDead) return;
            
            isDead = true;

            LevelManager.instance.Painters.Remove(obj.GetComponent<Painter>());
            LevelManager.instance.Painters.Remove(this);
            SaveManager.Pops.Value++;

            Vector3 middle = Vector3.Lerp(transform.position, obj.transform.position, 0.5f);

            Vector3[] path = {
            transform.position,
            middle + Vector3.up * 1f,
            obj.transform.position
        };

            float delay = 0.3f;

            transform.DOPath(path, delay, PathType.CatmullRom).SetEase(Ease.Linear).OnComplete(()=>PlaySoundAnim("Blop-Mix"));
            // The shrink starts halfway through the 0.3 s hop and lasts 0.15 s, ending as the hop
            // lands; the other piece squashes over the same window.
            transform.DOScale(Vector3.zero, delay * 0.5f).SetEase(Ease.OutSine).SetDelay(delay * 0.5f);
            obj.transform.DOScale(new Vector3(1.3f, 0.5f, 1.3f), delay * 0.5f).SetEase(Ease.OutBack).SetDelay(delay * 0.5f);
            
            
            // The hit piece starts exploding 0.05 s after the hop lands.
            obj.GetComponent<Painter>().Explode(delay + 0.05f);
            LevelManager.instance.StartCoroutine(LevelManager.instance.LoseGame());
        } else {
            // Only the mover leaves Painters now; it is destroyed in SmashComplete once the hop
            // lands.
            LevelManager.instance.Painters.Remove(this);

            int c = obj.GetComponent<Painter>().color;
            int n = color;

            int mixedColor = c;

            if ((c == 2 && n == 3) || (n == 2 && c == 3))
                mixedColor = 7;

            if ((c == 3 && n == 4) || (n == 3 && c == 4))
                mixedColor = 6;

            if ((c == 2 && n == 4) || (n == 2 && c == 4))
                mixedColor = 5;

            string colorName = LevelManager.instance.FindColorString(mixedColor);
            SaveManager.AddMix(colorName);

            if (mixedColor == c)
                SaveManager.Cannibals.Value++;

            Vector3 middle = Vector3.Lerp(transform.position, obj.transform.position, 0.5f);

            Vector3[] path = {
            transform.position,
            middle + Vector3.up * 1f,
            obj.transform.position
        };

            float delay = 0.3f;

            transform.DOPath(path, delay, PathType.CatmullRom).SetEase(Ease.Linear).OnComplete(()=>SmashComplete(obj, mixedColor));
            transform.DOScale(Vector3.zero, delay * 0.5f).SetEase(Ease.OutSine).SetDelay(delay * 0.5f);
            obj.transform.DOScale(new Vector3(1.2f, 0.5f, 1.2f), delay * 0.5f).SetEase(Ease.OutBack).SetDelay(delay * 0.5f);
        }
    }

    /// <summary>
    /// Releases the locks, then recolours the surviving piece with doMix set so it becomes mixed,
    /// grows and bursts, then destroys the mover.
    /// </summary>
    void SmashComplete(GameObject obj = null, int mixedColor = 0) {
        SoundManager.PlaySound("Blop-Mix");

        LevelManager.instance.isMoving = false;
        isMoving = false;

        obj.GetComponent<Painter>().SetColor(mixedColor, true);

        Destroy(this.gameObject);
    }

    /// <summary>
    /// After the delay the material fades to grey over 0.5 s, with the dead face swapped in as the
    /// fade starts. The piece swells to 1.1 over 2 s, and ExplodeComplete runs when the fade ends.
    /// </summary>
    public void Explode(float delay = 0) {
        Material mat = Sphere.GetComponent<Renderer>().material;

        DOTween.To(() => mat.color, x => mat.color = x, new Color(0.4f, 0.4f, 0.4f, 1.0f), 0.5f).SetEase(Ease.OutSine).SetDelay(delay).OnStart(ChangeFace).OnComplete(ExplodeComplete);
        transform.DOScale(Vector3.one * 1.1f, 2).SetEase(Ease.OutElastic).SetDelay(delay);
    }

    void ChangeFace() {
        Sphere.GetComponent<Renderer>().material.SetTexture(0, Resources.Load("Textures/BallSmileDeadUV") as Texture);
    }

    void MixFace() {
        Sphere.GetComponent<Renderer>().material.SetTexture(0, Resources.Load("Textures/BallSmileBigUV") as Texture);
    }

    void MixExplode() {
        GameObject force = Instantiate(LevelManager.instance.MixParticle);
        force.name = "Mix Particle";
        force.transform.position = this.transform.position;
        force.GetComponent<Renderer>().material.color = LevelManager.instance.FindColor(color);
        force.GetComponent<ParticleSystem>().Play();
    }

    /// <summary>
    /// Kills the remaining scale tween, removes physics and hides the Rotator with the sphere under
    /// it, leaving a grey particle burst in its place.
    /// </summary>
    void ExplodeComplete() {
        SoundManager.PlaySound("Blop-Explode");
        transform.DOKill();
        Destroy(GetComponent<Rigidbody>());
        Destroy(GetComponent<Collider>());
        Rotator.gameObject.SetActive(false);
        GameObject force = Instantiate(LevelManager.instance.ExplodeParticle);
        force.name = "Explode Particle";
        force.transform.position = this.transform.position;
        force.GetComponent<Renderer>().material.color = new Color(0.4f, 0.4f, 0.4f, 1.0f);
        force.GetComponent<ParticleSystem>().Play();
    }

    /// <summary>
    /// Ends an exit or tarpit hop: releases the locks and hides the piece.
    /// </summary>
    void Deactivate() {

        LevelManager.instance.isMoving = false;
        isMoving = false;

        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Fired by the 0.4 s timer tween in CollideExit and CollideTarpit.
    /// </summary>
    void PaintPlay(ParticleSystem p) {
        SoundManager.PlaySound("Blop-Paint");
        p.Play();
    }
}
