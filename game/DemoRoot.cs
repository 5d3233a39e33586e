/*
 * A Unity demo panel that turns public parameterless methods marked with ConsoleButtonAttribute
 * into UI buttons, each playing one match-three effect on a GameField grid through the
 * EffectsManager. Awake clones a template button per marked method and wires its click to a
 * reflective call. The handlers find pieces by scanning the grid (by predicate, by sprite index,
 * or by the first run of three equal sprites), pass them to effects configured with callbacks, and
 * refill or re-register the vacated cells once those callbacks fire. State kept between presses
 * includes spawned explosion objects, the bonus star and the running star, arrow and key effects.
 * "Fill Star" must be pressed once to create the star before a second press flies it to the field.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DemoRoot : MonoBehaviour
{
    [Tooltip("Игровое поле")]
    public GameField m_gameField;
    [Tooltip("Менеджер эффектов")]
    public EffectsManager m_effectsManager;
    [Tooltip("Цели уровня")]
    public RectTransform[] m_Targets;
    /// <summary>
    /// Only index 0 is used, as the parent the bonus star is created under.
    /// </summary>
    public RectTransform[] m_bonusTargets;
    /// <summary>
    /// Driven from 0 to 1 during the second "Fill Star" press and reset to 0 when the bonus panel
    /// explosion finishes.
    /// </summary>
    public CircleSlider m_bonusSlider;
    /// <summary>
    /// Cloned once per marked method whose attribute has m_Complete false; the clone goes under the
    /// same parent as the template.
    /// </summary>
    public Button m_TemplateButton;
    public Button m_TemplateCompleteButton;
    public Text m_textSpeed;
    /// <summary>
    /// Set when the bonus star lands on the field; "Explosion Star" stops it but leaves the
    /// reference in place.
    /// </summary>
    private RotateEffect _starRotateEffect;
    /// <summary>
    /// Null means the next "Fill Star" press creates a new star in the bonus panel instead of
    /// flying the existing one.
    /// </summary>
    private RectTransform _star;
    /// <summary>
    /// Kept so that a second "Arrows" press can stop the running arrow effect before it starts a
    /// new one.
    /// </summary>
    private ArrowEffect _arrowEffect;
    /// <summary>
    /// Created on the first "Arrows" press only; since it is never reset here, the key is placed
    /// just once.
    /// </summary>
    private RotateEffect _keyEffect;


    /// <summary>
    /// Explosion objects spawned by the pod and chest demos; they are destroyed on the next pod or
    /// chest press that finds something to explode.
    /// </summary>
    private List<GameObject> temps = new List<GameObject>();

    /// <summary>
    /// Builds the button panel by reflection and sizes the level targets. Only the first
    /// ConsoleButtonAttribute of a method is read.
    /// </summary>
    private void Awake()
    {
        // Both lookups override any inspector assignment, so the GameField and EffectsManager must
        // sit on this GameObject.
        m_gameField = GetComponent<GameField>();
        m_effectsManager = GetComponent<EffectsManager>();
        //подтягиваем все методы из класса
        foreach (var method in GetType().GetMethods())
        {
            // GetMethods returns public methods only, so a private method carrying the attribute
            // gets no button.
            var attributes = method.GetCustomAttributes(typeof(ConsoleButtonAttribute), true);
            if (attributes.Length > 0)
            {
                var text = ((ConsoleButtonAttribute) attributes[0]).m_ButtonText;
                var isComplete = ((ConsoleButtonAttribute) attributes[0]).m_Complete;
                var templateButton = isComplete ? m_TemplateCompleteButton : m_TemplateButton;
                //инстенсируем шаблонную кнопочку и настраиваем её
                var button = Instantiate(templateButton);
                // SetParent keeps the world transform, so the next lines reset the scale to one
                // and the local z to zero to undo any parent scaling or depth offset.
                button.transform.SetParent(templateButton.transform.parent);
                button.transform.localScale = Vector3.one;
                Vector3 newPos = button.transform.localPosition;
                newPos.z = 0;
                button.transform.localPosition = newPos;
                // The template must have a child named "Text" with a Text component, or this line
                // throws while Awake runs.
                button.transform.GetChildByName("Text").GetComponent<Text>().text = text;
                // The listener closes over this per-iteration copy, so each button calls its own
                // method.
                var localMethod = method;
                button.onClick.AddListener(() =>
                {
                    // Invoked with no arguments, so a marked method with parameters would throw
                    // only when its button is clicked.
                    localMethod.Invoke(this, null);
                });
                // The clone inherits the template's active state; activating it shows the button
                // even when the template itself is hidden.
                button.gameObject.SetActive(true);
            }
        }
        
        foreach (var m_target in m_Targets)
        {
            // Depends on cell (0,0) already existing when this Awake runs.
            m_target.sizeDelta = m_gameField[0,0].sizeDelta;
        }
    }

    /// <summary>
    /// Time.timeScale scales Unity's game time, which also stretches the WaitForSeconds delay in
    /// DealyRoutine; for example 1.5 is shown as "1.50".
    /// </summary>
    public void ChangeGameSpeed(float speed)
    {
        Time.timeScale = speed;
        m_textSpeed.text = speed.ToString("0.00");
    }
    //1. Метод ищет все фишки на поле, удовлетворяющие условию
    private IEnumerable<GameField.Point> GetAllItems(System.Func<RectTransform, bool> where)
    {
        for (int x = 0; x < m_gameField.m_Width; x++)
        {
            for (int y = 0; y < m_gameField.m_Height; y++)
            {
                if (where(m_gameField[x, y]))
                {
                    yield return new GameField.Point(x, y);
                }
            }
        }
    }

    /// <summary>
    /// A cell's type is the index of its "Image0" child's sprite within the prefab's
    /// SpriteRndSelector.m_Sprites; a sprite missing from that list gets -1. For example, passing
    /// 12 yields every cell whose sprite equals m_Sprites[12]. The result is lazy and reads the
    /// field as it stands at enumeration time, so callers copy it to a list before changing types.
    /// </summary>
    private IEnumerable<GameField.Point> GetAllItemsBySpriteType(params int[] types)
    {
        // The sprite list is copied to an array once per enumeration and is not re-read per cell.
        var sprites = m_gameField.m_GameObjectsPrefab.GetComponent<SpriteRndSelector>().m_Sprites.ToArray();

        for (int x = 0; x < m_gameField.m_Width; x++)
        {
            for (int y = 0; y < m_gameField.m_Height; y++)
            {
                var image0 = m_gameField[x, y].GetChildByName("Image0").GetComponent<Image>().sprite;

                if (types.Contains(System.Array.IndexOf(sprites, image0)))
                {
                    yield return new GameField.Point(x, y);
                }
            }
        }
    }

    //2. Метод ищет первые 3 одинаковые фишки подряд (сначала по горизонтали, затем по вертикали), т.е. X X X
    private IEnumerable<GameField.Point> GetFirstNRowItemsInRandomDirection(int n)
    {
        //Поиск по горизонтали
        {
            // Stopping at m_Width - 2 keeps x + 2 in range; on a field narrower than 3, no
            // horizontal run is checked.
            for (int x = 0; x < m_gameField.m_Width - 2; x++)
            {
                for (int y = 0; y < m_gameField.m_Height; y++)
                {
                    var image0 = m_gameField[x, y].GetChildByName("Image0").GetComponent<Image>().sprite;
                    if (image0 == m_gameField[x + 1, y].GetChildByName("Image0").GetComponent<Image>().sprite &&
                        image0 == m_gameField[x + 2, y].GetChildByName("Image0").GetComponent<Image>().sprite)
                    {
                        yield return new GameField.Point(x, y);
                        yield return new GameField.Point(x + 1, y);
                        yield return new GameField.Point(x + 2, y);
                        // yield break ends the sequence after three points, so the vertical scan
                        // never runs once a horizontal run is found.
                        yield break;
                    }
                }
            }
        }
        {
            //Пробегаемся по столбикам и ищем одинаковые фишки по вертикали
            for (int x = 0; x < m_gameField.m_Width; x++)
            {
                // m_Height - 2 keeps y + 2 in range, in the same way as the horizontal bound.
                for (int y = 0; y < m_gameField.m_Height - 2; y++)
                {
                    var image0 = m_gameField[x, y].GetChildByName("Image0").GetComponent<Image>().sprite;
                    //И если найдём 3 подряд, то возвращаем их из метода
                    if (image0 == m_gameField[x, y + 1].GetChildByName("Image0").GetComponent<Image>().sprite &&
                        image0 == m_gameField[x, y + 2].GetChildByName("Image0").GetComponent<Image>().sprite)
                    {
                        yield return new GameField.Point(x, y);
                        yield return new GameField.Point(x, y + 1);
                        yield return new GameField.Point(x, y + 2);
                        yield break;
                    }
                }
            }
        }
    }

    //1.1 HINT
    [ConsoleButton("1 Hint")]
    public void InvokeShakeHintEffect()
    {
        // Despite its name, this holds the world position of cell (2,3). The hint receives the
        // piece at (3,3), that position, and the pieces at (2,2) and (2,4).
        var sprite = m_gameField.GetWorldPosition(2, 3);
        m_effectsManager.GetEffect<HintEffect>("HintEffect")
            .Configuration(m_gameField[3, 3], sprite, new[] {m_gameField[2, 2], m_gameField[2, 4]}).Play();
    }

    /*2. Fall
     * 1. Удаляем все фишки из столбика x
     * 2. Запускаем метод SpawnTo()
     */
    [ConsoleButton("2 Fall")]
    public void FallEffect()
    {
        // Column 3 is fixed, so the field must be at least four columns wide.
        int x = 3;

        //Уничтожаем все фишки из столбика x
        for (int i = 0; i < m_gameField.m_Height; i++)
        {
            // Unity's Destroy takes effect at the end of the frame; each cell in the column is
            // later replaced through SetSingleObject in SpawnTo.
            Destroy(m_gameField[x, i].gameObject);
        }

        // Starts the chain at row 0; each step schedules the next row itself.
        SpawnTo(x, 0);
    }

    //Рекурсивный метод для спавна фишек
    private void SpawnTo(int x, int y)
    {
        int yy = y;
        var newElement = m_gameField.SpawnSigleObject(x);

        //Эффект Spawn
        m_effectsManager
            .GetEffect<ImageEffect>("ImageEffect-Spawn")
            .Configurate(new[] {newElement}).Play();

        CoroutineManager.Instance.SetDelay(0.2f, () =>
        {
            // Recursion stops at the last row, so one call spawns m_Height objects in total.
            if (y < m_gameField.m_Height - 1)
            {
                SpawnTo(x, yy + 1);
            }

            m_effectsManager.GetEffect<FlyEffect>("FlyEffect-Fall")
                .Configuration((r) =>
                {
                    float duration = ((float) m_gameField.m_Height - yy) / m_gameField.m_Height;
                    var newPos = newElement.transform.position + Vector3.down;
                    m_effectsManager.GetEffect<MoveLocalEffect>("MoveLocalEffect-AfterFall")
                        .Configuration(newPos, duration, new[] {newElement}).Play(null, () =>
                        {
                            // The cell is registered only after the move ends, so until then
                            // GameField does not hold the new object at (x, yy).
                            m_gameField.SetSingleObject(newElement, x, yy);
                        });
                }, m_gameField.GetWorldPosition(x, y), new[] {newElement}).Play();
        });
    }

    /*3. Flying
     * 1. Ищем 3ку по горизантали или вертикали
     * 2. Запускаем метод Play(Блок старта)
     */
    [ConsoleButton("3.1 collapse and fly")]
    public void InvokeCollapseAndFlyEffect()
    {
        // Keeps refilling the field and searching again until a run of three is found; the number
        // of attempts has no bound.
        GameField.Point[] points;
        do
        {
            //1.
            points = GetFirstNRowItemsInRandomDirection(3).ToArray();
            if (points.Length == 0)
            {
                m_gameField.Refill();
            }
        } while (points.Length == 0);

        // After the reversal, the run's last point comes first, so the fly list starts from the
        // right or top end of the run.
        System.Array.Reverse(points);
        // The three pieces share one sprite, so the target shows that sprite before they fly to
        // it.
        m_Targets[0].GetComponent<Image>().sprite = m_gameField[points[0]].GetChildByName("Image0").GetComponent<Image>().sprite;
        var targetpos = m_Targets[0].CenterPosition();

        // Counts down once per finished receive effect; the three cells are refilled only after
        // the last one arrives.
        int count = points.Length;
        //2.
        m_effectsManager.GetEffect<FlyEffect>("FlyEffect-Element")
            .Configuration(r =>
                {
                    m_effectsManager
                        .GetEffect<ImageEffect>("ImageEffect-Element Receive")
                        .Configurate(new[] {r})
                        .Play(null, () =>
                        {
                            count--;
                            if(count == 0)
                                m_gameField.FillObjects(points);
                        });
                }, targetpos,
                points.Select(p => m_gameField[p]).ToArray()).Play();
    }

    /*3.2 Эффект взрыва фишек
     * 1. Ищем 3ку по горизантали или вертикали
     * 2. Взрываем найденные фишки и заполняем их места заново
     */
    [ConsoleButton("3.2 Destroy Effect")]
    public void DestroyEffect()
    {
        // Uses the same refill-and-retry search as the collapse-and-fly demo.
        GameField.Point[] points;
        do
        {
            //1.
            points = GetFirstNRowItemsInRandomDirection(3).ToArray();
            if (points.Length == 0)
            {
                m_gameField.Refill();
            }
        } while (points.Length == 0);

        //2.
        m_effectsManager.GetEffect<DestroyObjectEffect>().Configure(points.Select(p => m_gameField[p]).ToArray())
            .Play(null, () =>
            {
                // The cells are refilled only after the destroy effect finishes.
                m_gameField.FillObjects(points);
            });
    }

    /*5. CreateSuperChip 
     * Используем метод Configurations
     */
    [ConsoleButton("5. Collapse to superchip")]
    public void SuperChipEffect()
    {
        /* Берём 5 фишек на поле
         * 1. Случайно выбираем одну из них - на её месте спавним супер чип
         * 2. Остальные фишки слетаются к нему, после чего их места заполняются заново
         */

        /*5.Configurations(targetposition, супер чип, все слетающиеся фишки) */
        GameField.Point[] points = new[]
        {
            new GameField.Point(1, 4),
            new GameField.Point(2, 4),
            new GameField.Point(3, 4),
            new GameField.Point(4, 4),
            new GameField.Point(3, 3)
        };

        // The flying set includes the piece at the chosen focus point itself.
        RectTransform[] flyElements = points.Select(p => m_gameField[p]).ToArray();
        // Random.Range with int arguments excludes the upper bound, so focus is 0 to 4.
        var focus = Random.Range(0, flyElements.Length);
        // The position is read before FillSingleObject puts a new object at that point.
        var finish = m_gameField[points[focus]].transform.position;
        var superElement = m_gameField.FillSingleObject(points[focus]);
        superElement.GetComponent<SpriteRndSelector>().SetType(5);
        // Vector3.zero times 0.01 is still zero, so the super chip starts at zero scale.
        superElement.localScale = Vector3.zero * 0.01f;

        m_effectsManager
            .GetEffect<CreateSuperChip>()
            .Configurations(finish, superElement, flyElements).Play(
                null, () => { m_gameField.FillObjects(points.Where(e => e != points[focus])); });
    }

    /*6.DestroyPod 
     * 1. Ищем все капсулы 12 и 13 типа - если их нет, то делаем Refill
     * 2. Взрываем их: 12 тип превращается в 13, а 13 - в обычную фишку
     */
    [ConsoleButton("6. Destroy pod")]
    public void DestroyPod()
    {
        // Both lists are built before any type changes. That way, a pod turned from 12 into 13
        // below is not exploded again as a 13 in the same press.
        var vpods = GetAllItemsBySpriteType(12).ToList();
        var hpods = GetAllItemsBySpriteType(13).ToList();
        if (vpods.Count == 0 && hpods.Count == 0)
        {
            // With no pods on the field, the field is refilled, and the explosions from the
            // previous press are left in place.
            m_gameField.Refill();
            return;
        }

        // Explosions from the previous pod or chest press are removed before new ones are spawned.
        foreach (var go in temps)
        {
            Destroy(go);
        }

        temps.Clear();

        var vgo = vpods.Select(e => m_gameField[e]).ToList();
        vgo.ForEach(e =>
        {
            // The prefab is loaded by name from a Resources folder; a missing asset makes the cast
            // or Instantiate fail.
            var explosion = (GameObject) Instantiate(Resources.Load("Pod1_explosion"));
            temps.Add(explosion);
            // Parenting with worldPositionStays false keeps the prefab's local values, and the
            // world position is then set onto the pod's cell.
            explosion.transform.SetParent(m_effectsManager.m_effectsTopRoot, false);
            explosion.transform.position = e.transform.position;
            // Each type-12 pod becomes type 13 and needs one more press to become type 1.
            e.GetComponent<SpriteRndSelector>().SetType(13);
        });

        var hgo = hpods.Select(e => m_gameField[e]).ToList();
        hgo.ForEach(e =>
        {
            var explosion = (GameObject) Instantiate(Resources.Load("Pod2_explosion"));
            temps.Add(explosion);
            explosion.transform.SetParent(m_effectsManager.m_effectsTopRoot, false);
            explosion.transform.position = e.transform.position;
            e.GetComponent<SpriteRndSelector>().SetType(1);
        });

        return;
    }

    /*7.DestroyChest 
     * 1. Ищем все сундуки на поле - если 0, то делаем Refill
     * 2. Взрываем их
     */
    [ConsoleButton("7. Open Chest")]
    public void DestroyChest()
    {
        // Each press moves a chest down one step: 16 becomes 15, 15 becomes 14, and 14 becomes 0.
        // A type-16 chest therefore needs three presses to become type 0.
        int ch1 = 14;
        int ch2 = 15;
        int ch3 = 16;

        // As with pods, all three lists are taken before any type changes, so a chest drops only
        // one step per press.
        var ch1go = GetAllItemsBySpriteType(ch1).ToList();
        var ch2go = GetAllItemsBySpriteType(ch2).ToList();
        var ch3go = GetAllItemsBySpriteType(ch3).ToList();

        if (ch1go.Count == 0 && ch2go.Count == 0 && ch3go.Count == 0)
        {
            m_gameField.Refill();
            return;
        }

        foreach (var go in temps)
        {
            Destroy(go);
        }

        temps.Clear();

        var vgo1 = ch1go.Select(e => m_gameField[e]).ToList();
        vgo1.ForEach(e =>
        {
            var explosion = (GameObject) Instantiate(Resources.Load("Chest_1_effect"));
            temps.Add(explosion);
            explosion.transform.SetParent(m_effectsManager.m_effectsTopRoot, false);
            explosion.transform.position = e.transform.position;
            e.GetComponent<SpriteRndSelector>().SetType(0);
        });

        var vgo2 = ch2go.Select(e => m_gameField[e]).ToList();
        vgo2.ForEach(e =>
        {
            var explosion = (GameObject) Instantiate(Resources.Load("Chest_2_effect"));
            temps.Add(explosion);
            explosion.transform.SetParent(m_effectsManager.m_effectsTopRoot, false);
            explosion.transform.position = e.transform.position;
            e.GetComponent<SpriteRndSelector>().SetType(ch1);
        });

        var vgo3 = ch3go.Select(e => m_gameField[e]).ToList();
        vgo3.ForEach(e =>
        {
            var explosion = (GameObject) Instantiate(Resources.Load("Chest_3_effect"));
            temps.Add(explosion);
            explosion.transform.SetParent(m_effectsManager.m_effectsTopRoot, false);
            explosion.transform.position = e.transform.position;
            e.GetComponent<SpriteRndSelector>().SetType(ch2);
        });

        return;
    }

    /*8.1 SwapOneWay
     * 1. Анимируем первый элемент в сторону второго 
     * 2. Смещаем второй элемент в сторону первого
     */
    [ConsoleButton("8.1 Swap - One way")]
    public void Invoke8SwapOneWayEffect()
    {
        // With offset 0 the partner is (4,5), a vertical swap; with offset 1 it is (5,4), a
        // horizontal swap. The field needs at least 6 columns and 6 rows.
        int x = 4, y = 4;
        //рандомом выбираем с какой соседней фишкой меняться (по горизонтали или вертикали)
        int offset = Random.Range(0, 2);

        //фишки, которые будут меняться местами
        var firstChip = m_gameField[x, y];
        var secondChip = m_gameField[x + offset, y + 1 - offset];

        //обмен фишек и обновление их позиций на поле
        m_effectsManager.GetEffect<SwapEffect>().Configuration(firstChip, secondChip, SwapType.OneWay)
            .Play(null, () =>
            {
                // After the animation, each chip is registered at the other's cell so that the
                // field indices match the new layout.
                m_gameField.SetSingleObject(secondChip, x, y);
                m_gameField.SetSingleObject(firstChip, x + offset, y + 1 - offset);
            });
    }
    /*8.2 SwapInOut
     * 1. Анимируем первый элемент в сторону второго, замедляя его ход
     * 2. Смещаем второй элемент в сторону первого, замедляя его ход
     */
    [ConsoleButton("8.2 Swap - In Out")]
    public void Invoke8SwapInOutEffect()
    {
        // Uses the same partner choice as the one-way swap.
        int x = 4, y = 4;
        //рандомом выбираем с какой соседней фишкой меняться (по горизонтали или вертикали)
        int offset = Random.Range(0, 2);

        //фишки, которые будут меняться местами
        var firstChip = m_gameField[x, y];
        var secondChip = m_gameField[x + offset, y + 1 - offset];

        //"Плавное" перемещение двух фишек
        m_effectsManager.GetEffect<SwapEffect>().Configuration(firstChip, secondChip, SwapType.InOut).Play();
    }

    [ConsoleButton("Explosion Demo")]
    public void ExplosionDemo()
    {
        // The wave grows from radius 0 to 6 over 0.5 s around cell (4,4).
        var settings = new RadialTileSelector.Settings
        {
            m_duration = 0.5f,
            m_startRadius = 0,
            m_endRadius = 6,
            CenterX = 4,
            CenterY = 4
        };

        var items = new List<GameField.Point>();
        var selector = new RadialTileSelector();
        // Called per reached cell; only cells within squared distance 1 of the centre are
        // destroyed. That means the centre and its four neighbours: (4,5) gives 0 + 1 = 1 and is
        // destroyed, while (5,5) gives 2 and is skipped.
        selector.Run(settings, (x, y) =>
            {
                if (!m_gameField.IsValidPos(x, y)) return;
                int dx1 = settings.CenterX - x;
                int dy1 = settings.CenterY - y;

                if (dx1 * dx1 + dy1 * dy1 <= 1)
                {
                    // Copies captured by the completion callback below, which records the cell
                    // once its destroy effect ends.
                    var destryX = x;
                    var destryY = y;
                    var item = m_gameField[destryX, destryY];

                    m_effectsManager
                        .GetEffect<DestroyObjectEffect>("DestroyObjectEffect-Wave")
                        .Configure(item)
                        .Play(null, () => items.Add(new GameField.Point(destryX, destryY)));
                }
            },
            () =>
            {
                // One second after the selector finishes, the cells recorded so far are refilled.
                CoroutineManager.Instance.SetDelay(1.0f, () => { m_gameField.FillObjects(items); });
            });
    }


    //8 Explosion effects
    [ConsoleButton("Explosion Small")]
    public void Explosion4Effect()
    {
        Explosion("ExplosionEffect-Small");
    }

    [ConsoleButton("Explosion Medium")]
    public void Explosion5Effect()
    {
        Explosion("ExplosionEffect-Medium");
    }

    [ConsoleButton("Explosion Horizontal")]
    public void ExplosionHorizontalEffect()
    {
        Explosion("ExplosionEffect-Horizontal");
    }

    [ConsoleButton("Explosion Vertical")]
    public void ExplosionVerticalEffect()
    {
        Explosion("ExplosionEffect-Vertical");
    }

    [ConsoleButton("Explosion  Big")]
    public void ExplosionBigEffect()
    {
        Explosion("ExplosionEffect-Big");
    }

    [ConsoleButton("Explosion Extra Big")]
    public void ExplosionExtraBigEffect()
    {
        Explosion("ExplosionEffect-ExtraBig");
    }

    /// <summary>
    /// Plays the named explosion centred on cell (3,3). Cells the wave reports as destroyed are
    /// destroyed and then refilled, and the other cells are shaken.
    /// </summary>
    public void Explosion(string name)
    {
        int x = Random.Range(0, m_gameField.m_Width);
        int y = Random.Range(0, m_gameField.m_Height);
        x = 3;
        y = 3;
        var items = new List<GameField.Point>();
        int count = 0;

        m_effectsManager.GetEffect<ExplosionEffect>(name)
            .Configuration(m_gameField[x, y], x, y, (xx, yy, power, isDestroy) =>
            {
                if (!m_gameField.IsValidPos(xx, yy)) return;

                // A piece the wave does not destroy is only shaken by it.
                if (!isDestroy)
                {
                    // The shake is configured with the world position of the centre cell (x, y)
                    // and the wave's power for this cell.
                    m_effectsManager.GetEffect<MoveLocalEffect>("MoveLocalEffect-WaveDeform")
                        .Configuration(m_gameField.GetWorldPosition(x, y), power, m_gameField[xx, yy])
                        .Play();
                    return;
                }

                // count tracks the destroy effects still playing. If it reaches zero before later
                // cells start, the cells finished so far are refilled and the list is cleared, so
                // the refill may happen in several batches without repeating a cell.
                count++;
                m_effectsManager.GetEffect<DestroyObjectEffect>("DestroyObjectEffect-Wave")
                    .Configure(m_gameField[xx, yy])
                    .Play(null, () =>
                    {
                        items.Add(new GameField.Point(xx, yy));
                        // The destroyed cells are refilled once no destruction is still playing.
                        if (--count == 0)
                        {
                            m_gameField.FillObjects(items);
                            items.Clear();
                        }
                    });
            }, null)
            .Play();
    }

    /// <summary>
    /// Waits the given number of scaled seconds, then runs the action if one was given; started by
    /// "Explosion Star" through StartCoroutine.
    /// </summary>
    private IEnumerator DealyRoutine(float delay, System.Action action)
    {
        yield return new WaitForSeconds(delay);
        action?.Invoke();
    }

    /// <summary>
    /// Works in two steps: the first press creates a type-11 star under the bonus panel. The next
    /// press destroys three fixed chips and flies dust to the star, fills the bonus slider, and
    /// then flies the star onto cell (3,4), where it starts rotating.
    /// </summary>
    [ConsoleButton("Fill Star")]
    public void StarEffect()
    {
        //если звезда не создана ранее - то создаём её 
        if (_star == null)
        {
            // The star is a copy of the field's piece prefab, set to type 11.
            var star = Instantiate(m_gameField.m_GameObjectsPrefab).GetComponent<RectTransform>();
            //настраиваем
            star.SetParent(m_bonusTargets[0].transform);
            star.position = m_bonusTargets[0].position;
            // The anchored position set here overrides the world position set above, which centres
            // the star on its anchors.
            star.anchoredPosition = Vector2.zero;
            star.localScale = Vector3.one;
            star.GetComponent<SpriteRndSelector>().SetType(11);
            star.gameObject.name = "Star";
            star.sizeDelta = m_gameField[0, 0].sizeDelta;
            _star = star;
        }
        else
        {
            //1.берём фиксированные точки на поле
            GameField.Point[] points =
            {
                new GameField.Point(3, 4),
                new GameField.Point(4, 3),
                new GameField.Point(5, 3)
            };
            RectTransform[] chips = points.Select(p => m_gameField[p]).ToArray();
            m_effectsManager.GetEffect<DestroyObjectEffect>()
                .Configure(chips).Play(null, () => { m_gameField.FillObjects(points.Skip(1)); });

            // The dust callback can fire many times; this flag lets only one star receive effect
            // play at a time, and it is cleared when that effect ends.
            bool receive = false;
            //2. эффект пыльцы и вылета бонусов
            m_effectsManager.GetEffect<DustFlyEffect>("DustFlyEffect-StarDust")
                .Configuration(() =>
                {
                    if (!receive)
                    {
                        receive = true;
                        m_effectsManager.GetEffect<ReceiveEffect>("ReceiveEffect-Star")
                            .Configuration(_star)
                            .Play(null, () => { receive = false; });
                    }
                }, _star.position, chips.Select(i => i.position).ToArray())
                .Play(null, () =>
                {
                    // Drives the bonus slider through its setter; when the progression ends, the
                    // panel explosion and the star flight start together.
                    CoroutineManager.Instance.SetProgression(Random.value, 0, 1, 0.5f, 
                        t => m_bonusSlider.Value = t, ()=>
                        {
                            //battery
                            m_effectsManager.GetEffect<BonusPanelExplosion>("BonusPanelExplosion-Star")
                                .Configuration(m_bonusSlider.transform.position,
                                    m_bonusSlider.HandleRect.GetComponentsInChildren<Image>()).Play(null,
                                    () =>
                                    {
                                        m_bonusSlider.Value = 0;
                                    });
                            // star
                            m_effectsManager
                                .GetEffect<FlyBonusEffect>("FlyBonusEffect-Star")
                                .Configuration(_star, m_gameField[points.First()].position, points.First().X,
                                    points.First().Y, null, (xx, yy, power, isDestroy) =>
                                    {
                                        if (!m_gameField.IsValidPos(xx, yy)) return;
                                        m_effectsManager
                                            .GetEffect<MoveLocalEffect>("MoveLocalEffect-WaveDeform")
                                            .Configuration(m_gameField.GetWorldPosition(points.First().X, points.First().Y), power, m_gameField[xx, yy])
                                            .Play();
                                    })
                                .Play(null, () =>
                                {
                                    // The star becomes the field object at (3,4), and clearing
                                    // _star makes the next press create a new bonus star.
                                    m_gameField.SetSingleObject(_star, points.First());
                                    _star = null;
                                    // Takes the first type-11 cell in column-by-column order; if
                                    // another type-11 piece sits in an earlier column, that one
                                    // gets the rotation.
                                    var star = m_gameField[GetAllItemsBySpriteType(11).First()];

                                    _starRotateEffect =
                                        m_effectsManager.GetEffect<RotateEffect>("RotateEffect-Star")
                                            .Configuration(star);
                                    
                                    _starRotateEffect.Play();
                                });
                        });
                });
        }
    }

    [ConsoleButton("Explosion Star")]
    public void StarEffect2()
    {
        // Stops the rotation started by "Fill Star" at once, so it does not keep running on the
        // star destroyed below.
        if (_starRotateEffect != null)
        {
            _starRotateEffect.Stop(EStopMode.Immediate);
        }

        var starPoint = new GameField.Point(3, 4);
        // The piece at (3,4) is destroyed and replaced with a new object, which is then set to
        // type 11.
        Destroy(m_gameField[starPoint].gameObject);
        var star = m_gameField.FillSingleObject(starPoint);
        star.GetComponent<SpriteRndSelector>().SetType(11);

        GameField.Point[] points = new GameField.Point[] { };
        // Draws a random type from 0 to 4 until one has at least one piece on the field; if none
        // of those types is present, this loop does not end.
        while (points.Length <= 0)
            points = GetAllItemsBySpriteType(Random.Range(0, 5)).ToArray();

        RectTransform[] chips = points.Select(p => m_gameField[p]).ToArray();
        // The first callback counts down once per call; when it reaches zero, all chips are
        // destroyed together.
        int count = chips.Length;

        m_effectsManager.GetEffect<StarEffect>()
            .Configuration(star, starPoint.X, starPoint.Y,
                r =>
                {
                    count--;
                    if (count <= 0)
                        m_effectsManager.GetEffect<DestroyObjectEffect>()
                            .Configure(chips)
                            .Play(null, () =>
                            {
                                // Removes the star; 0.3 s later, the star's cell and the chips'
                                // cells are refilled.
                                Destroy(star.gameObject);
                                StartCoroutine(DealyRoutine(0.3f, () =>
                                {
                                    m_gameField.FillObjects(starPoint.SingleItemAsEnumerable().ToArray());
                                    m_gameField.FillObjects(points);
                                }));
                            });
                }, (xx, yy, power, isDestroy) =>
                {
                    if (!m_gameField.IsValidPos(xx, yy)) return;

                    m_effectsManager.GetEffect<MoveLocalEffect>("MoveLocalEffect-WaveDeform")
                        .Configuration(m_gameField.GetWorldPosition(starPoint.X, starPoint.Y), power, m_gameField[xx, yy])
                        .Play();
                }, chips).Play(null, () =>
            {
               
            });
    }

    //На поле ставятся 2 звезды - произойдут следущие события:
    //Вся доска по очереди взрывается волной от звёзд
    //После этого поле заполняется заново
    [ConsoleButton("SuperStar")]
    public void SuperStarEffect()
    {
        // Two adjacent stars at (3,4) and (4,4); the wave and the ray dust converge on their
        // midpoint.
        var starsPoints = new[] {new GameField.Point(3, 4), new GameField.Point(4, 4)};
        List<RectTransform> stars = new List<RectTransform>();
        //создаём на их месте звёзды, настраиваем им вращение и сохраняем в список
        foreach (var point in starsPoints)
        {
            // Each point is filled with a new object set to type 11, and the object is kept for
            // the effect.
            var star = m_gameField.FillObject(point);
            star.GetComponent<SpriteRndSelector>().SetType(11);
            stars.Add(star);
            m_effectsManager.GetEffect<RotateEffect>("RotateEffect-Star").Configuration(star);
        }

        var center = (stars[0].position + stars[1].position) / 2;

        //считаем количество фишек на поле без звёзд - столько объектов должно быть уничтожено волной,
        //после чего поле заполняется заново
        var count = m_gameField.GameObjects.Where(go => go != null).Count() - stars.Count;
        // Maps each shaken cell to its shake effect so that the ray callback can stop the shake
        // before it destroys the piece. Dictionary.Add throws on a repeated key, so each cell must
        // reach the deform callback at most once.
        var effectDictionary = new Dictionary<RectTransform, BaseEffect>();
        m_effectsManager.GetEffect<SuperStarEffect>()
            .WaveConfiguration(8, 8)
            .Configuration(stars[0], stars[1], starsPoints[0].X, starsPoints[0].Y, () =>
                {
                    foreach (var point in starsPoints)
                    {
                        // Destroys both star objects.
                        Destroy(m_gameField[point].gameObject);
                    }
                }, (xx, yy, power, isDestroy) =>
                {
                    if (!m_gameField.IsValidPos(xx, yy)) return;

                    var effect = m_effectsManager.GetEffect<MoveLocalEffect>("MoveLocalEffect-WaveDeform")
                        .Configuration(center, power, m_gameField[xx, yy]);
                    effect.Play();
                    effectDictionary.Add(m_gameField[xx, yy], effect);   
                }, (xx, yy, power, isDestroy) =>
                {
                    if (!m_gameField.IsValidPos(xx, yy)) return;

                    // Skips cells the field reports as empty.
                    if (m_gameField[xx, yy] != null)
                    {
                        m_effectsManager
                            .GetEffect<DustFlyEffect>("DustFlyEffect-StarRays")
                            .Configuration(
                                () =>
                                {
                                    // A cell that reached this point without a recorded shake
                                    // makes the dictionary lookup throw.
                                    effectDictionary[m_gameField[xx, yy]].Stop(EStopMode.Immediate);
                                    m_effectsManager
                                        .GetEffect<DestroyObjectEffect>("DestroyObjectEffect-Wave")
                                        .Configure(m_gameField[xx, yy])
                                        .Play(null, () =>
                                        {
                                            count--;
                                            // When every counted piece has been destroyed, the
                                            // whole field is refilled half a second later.
                                            if (count <= 0)
                                                CoroutineManager.Instance.SetDelay(0.5f,
                                                    () => { m_gameField.Refill(); });
                                        });
                                }, m_gameField[xx, yy].position, center)
                            .Play();
                    }
                })
            .Play();
    }

    [ConsoleButton("Arrows")]
    public void ArrowsEffect()
    {
        // A running arrow effect is stopped at once before a new one starts, so arrows never
        // stack.
        if (_arrowEffect != null)
        {
            _arrowEffect.Stop(EStopMode.Immediate);
        }

        // Arrows point down over the field's ArrowObjects.
        _arrowEffect = m_effectsManager.GetEffect<ArrowEffect>("ArrowEffect-Down").Configuration(Vector3.down, m_gameField.ArrowObjects);
        _arrowEffect.Play();

        if(_keyEffect == null)
        {
            var keyPoint = new GameField.Point(6,0);
            
            // Cell (6,0) is refilled and its piece is turned into a type-17 key that rotates, so
            // the field needs at least 7 columns.
            m_gameField.FillObjects(new[] { keyPoint });
            var key = m_gameField[keyPoint];
            key.GetComponent<SpriteRndSelector>().SetType(17);

            _keyEffect =  m_effectsManager.GetEffect<RotateEffect>("RotateEffect-Star").Configuration(key);
            _keyEffect.Play();
        }
    }


    //case 10
    [ConsoleButton("Hammer")]
    public void HammerEffect()
    {
        // The hammer targets (3,4), and the literals 3 and 4 passed below must match this point.
        var point = new GameField.Point(3, 4);

        m_effectsManager
            .GetEffect<HammerEffect>()
            .Configuration(m_gameField[point],3,4, (xx, yy, power, isDestroy) =>
            {
                if (!m_gameField.IsValidPos(xx, yy)) return;
                m_effectsManager
                    .GetEffect<MoveLocalEffect>("MoveLocalEffect-WaveDeform")
                    .Configuration(m_gameField.GetWorldPosition(point.X, point.Y), power, m_gameField[xx, yy])
                    .Play();
            })
            .Play(null, () =>
            {
                // Once the hammer animation ends, the piece under it is destroyed, and its single
                // cell is then refilled.
                m_effectsManager
                    .GetEffect<DestroyObjectEffect>()
                    .Configure(m_gameField[point])
                    .Play(null, () =>
                    {
                        m_gameField.FillObjects(point.SingleItemAsEnumerable().ToArray());
                    });
            });        
    }   
}
