/*
 * Turns match-3 text keys into display strings. GetString resolves every known key with a switch.
 * Most keys return fixed Russian or English literals kept in the code, while the bomb bonus
 * message, press-to-continue and skip-tutorial keys are looked up as I2 LocalizationManager terms
 * under the same key. Keys it does not know log an error and give an empty string. GetAudio and
 * GetTexture return null for every key, and GetTutorialString reads an I2 term and falls back to a
 * default the caller supplies.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
namespace Adapters
{
    public class LocalizationAdapter
    {
        /// <summary>
        /// Gives each of the 67 keys a sequential index from 0 to 66 in listing order, using the
        /// same keys as the switch cases below. A duplicate key here would make the collection
        /// initializer throw when the type is first used, so new keys need unique names and the
        /// next free index.
        /// </summary>
        private static Dictionary<string, int> idToIndex = new Dictionary<string, int>()
        {
            {"match3.bonuses.swap_bonus.msg_1", 0},
            {"match3.bonuses.swap_bonus.msg_2", 1},
            {"match3.bonuses.bomb_bonus.msg", 2},
            {"match3.bonuses.swap_bonus.btn_text", 3},
            {"match3.bonuses.bomb_bonus.btn_text", 4},
            {"match3.bonuses.buy", 5},
            {"match3.bonuses.bomb_bonus.name", 6},
            {"match3.bonuses.swap_bonus.name", 7},
            {"match3.bonuses.buy_want", 8},
            {"match3.error.invalidlevel.msg", 9},
            {"match3.error.invalidlevel.content", 10},
            {"match3.nomatch.message", 11},
            {"match3.nomatch.content", 12},
            {"match3.error.generators.absent.msg", 13},
            {"match3.error.generators.absent.content", 14},
            {"match3.error.generators.boxes.noelement.msg", 15},
            {"match3.error.generators.boxes.noelement.content", 16},
            {"match3.error.generators.local.turnstoapply.msg", 17},
            {"match3.error.generators.local.turnstoapply.content", 18},
            {"match3.error.generators.global.turnstoapply.msg", 19},
            {"match3.error.generators.global.turnstoapply.content", 20},
            {"match3.error.levelsettings.turns.msg", 21},
            {"match3.error.levelsettings.turns.content", 22},
            {"match3.error.levelsettings.time.msg", 23},
            {"match3.error.levelsettings.time.content", 24},
            {"match3.error.levelsettings.targets.absent.msg", 25},
            {"match3.error.levelsettings.targets.absent.content", 26},
            {"match3.error.levelsettings.targets.invalid.msg", 27},
            {"match3.error.levelsettings.targets.invalid.content", 28},
            {"match3.error.levelsettings.targets.invalidquantity.msg", 29},
            {"match3.error.levelsettings.targets.invalidquantity.content", 30},
            {"match3.error.levelsettings.targets.similartypes.msg", 31},
            {"match3.error.levelsettings.targets.similartypes.content", 32},
            {"match3.error.levelsettings.doublecells.somuchcounters.msg", 33},
            {"match3.error.levelsettings.doublecells.somuchcounters.content", 34},
            {"match3.error.levelsettings.unicorn.withoutcarpets.msg", 35},
            {"match3.error.levelsettings.unicorn.withoutcarpets.content", 36},
            {"match3.error.levelsettings.doublecells.nocounters.msg", 37},
            {"match3.error.levelsettings.doublecells.nocounters.content", 38},
            {"match3.error.levelsettings.doublecells.nodoublecells.msg", 39},
            {"match3.error.levelsettings.doublecells.nodoublecells.content", 40},
            {"match3.error.levelsettings.doublecells.haschain.msg", 41},
            {"match3.error.levelsettings.doublecells.haschain.content", 42},
            {"match3.error.levelsettings.randomcolors.nosettings.msg", 43},
            {"match3.error.levelsettings.randomcolors.nosettings.content", 44},
            {"match3.error.levelsettings.randomcolors.similarcolor.msg", 45},
            {"match3.error.levelsettings.randomcolors.similarcolor.content", 46},
            {"match3.error.levelsettings.randomcolors.invalidweight.msg", 47},
            {"match3.error.levelsettings.randomcolors.invalidweight.content", 48},
            {"match3.error.levelsettings.randomcolors.badcreation.msg", 49},
            {"match3.error.levelsettings.randomcolors.badcreation.content", 50},
            {"match3.error.tutorial.steps.pressnofade.content", 51},
            {"match3.error.tutorial.steps.pressnofade.msg", 52},
            {"match3.targets.windows.start.header", 53},
            {"match3.targets.descriptions.balloon.small", 54},
            {"match3.targets.descriptions.box.small", 55},
            {"match3.targets.descriptions.carpet.small", 56},
            {"match3.targets.descriptions.color6.small", 57},
            {"match3.targets.descriptions.lightstar.small", 58},
            {"match3.targets.descriptions.stone.small", 59},
            {"match3.targets.descriptions.unicorn.small", 60},
            {"match3.targets.descriptions.weight.small", 61},
            {"match3.tutorial.press_to_continue", 62},
            {"match3.targets.descriptions.diamond.small", 63},
            {"match3.targets.descriptions.sand.small", 64},
            {"match3.targets.descriptions.crystalballTarget.small", 65},
            {"match3.skip.all.tutorial", 66}
        };
        /// <summary>
        /// A plain string switch: matching is exact and case-sensitive, so a key with any other
        /// spelling or casing falls to the default branch.
        /// </summary>
        public static string GetString(string key)
        {
            switch (key)
            {
                // The two swap bonus prompts are fixed Russian literals, one for each selection
                // step, and do not go through I2, so changing them means editing this code.
                case "match3.bonuses.swap_bonus.msg_1":
                    return "Выберите 2 элемента, которые хотите поменять";
                case "match3.bonuses.swap_bonus.msg_2":
                    return "Теперь выбирите 2-й элемент";
                // This key is looked up in I2 under its own name, so the I2 term must have exactly
                // this key or the lookup gets no translation.
                case "match3.bonuses.bomb_bonus.msg":
                    return LocalizationManager.GetTermTranslation (key);
                // Both button labels are fixed uppercase English literals and are returned the
                // same for every language.
                case "match3.bonuses.swap_bonus.btn_text":
                    return "SWAP BONUS";
                case "match3.bonuses.bomb_bonus.btn_text":
                    return "BOMB BONUS";
                case "match3.bonuses.buy":
                    return "Покупка бонусов";
                // The bonus names contain escaped double quotes, so the returned text shows the
                // names in quotation marks.
                case "match3.bonuses.bomb_bonus.name":
                    return "\"Удалить всё в клетке\"";
                case "match3.bonuses.swap_bonus.name":
                    return "\"Поменять местами 2 элемента\"";
                case "match3.bonuses.buy_want":
                    return "Желаете приобрести бонус";
                // Level error keys come in msg/content pairs. Each .msg key returns the same
                // generic heading literal and the matching .content key returns the specific
                // reason, so a caller that shows both gets a shared title and a body that differs
                // by case.
                case "match3.error.invalidlevel.msg":
                    return "некорректно создан уровень";
                case "match3.error.invalidlevel.content":
                    return "на старте уровня не может находиться готовый матч";
                case "match3.nomatch.message":
                    return "Нет комбинаций";
                case "match3.nomatch.content":
                    // The content contains a \n escape, so the text is shown as two lines.
                    return
                        "К сожалению, в данный момент на поле нет возможных комбинаций.\nНо не переживайте, мы сейчас наколдуем.";
                // Generator errors: a level with no generator at all, boxes generated with no
                // element under them, and several local or global generator slots starting on the
                // same turn. Each has its own content text.
                case "match3.error.generators.absent.msg":
                    return "некорректно создан уровень";
                case "match3.error.generators.absent.content":
                    return "на игровом поле должен быть настроен как минимум один генератор";
                case "match3.error.generators.boxes.noelement.msg":
                    return "некорректно создан уровень";
                case "match3.error.generators.boxes.noelement.content":
                    return
                        "нельзя генерировать шкатулки без элементов. добавьте элемент в генератор, который будет находиться под шкатулкой";
                case "match3.error.generators.local.turnstoapply.msg":
                    return "некорректно создан уровень";
                case "match3.error.generators.local.turnstoapply.content":
                    return
                        "на уровне не может находиться несколько локальных слотов генератора, начинающих работу с одного шага";
                case "match3.error.generators.global.turnstoapply.msg":
                    return "некорректно создан уровень";
                case "match3.error.generators.global.turnstoapply.content":
                    return
                        "на уровне не может находиться несколько глобальных генераторов, начинающих работу с одного шага";
                // Turn and time setting errors share the generic heading; their content texts name
                // the turn count and the time limit.
                case "match3.error.levelsettings.turns.msg":
                    return "некорректно создан уровень";
                case "match3.error.levelsettings.turns.content":
                    return "неверно задано количество ходов на уровне";
                case "match3.error.levelsettings.time.msg":
                    return "некорректно создан уровень";
                case "match3.error.levelsettings.time.content":
                    return "неверно задано время на уровне";
                // Target errors cover a level with no targets, an invalid target set, a quantity
                // of zero or less, and repeated target types. These four pairs follow the same
                // msg/content pattern.
                case "match3.error.levelsettings.targets.absent.msg":
                    return "некорректно создан уровень";
                case "match3.error.levelsettings.targets.absent.content":
                    return "нет ни одной цели на уровне";
                case "match3.error.levelsettings.targets.invalid.msg":
                    return "некорректно создан уровень";
                case "match3.error.levelsettings.targets.invalid.content":
                    return "необходимо задать как минимум 1 цель на уровне";
                case "match3.error.levelsettings.targets.invalidquantity.msg":
                    return "некорректно создан уровень";
                case "match3.error.levelsettings.targets.invalidquantity.content":
                    return "нельзя указать цель с количеством 0 и меньше";
                case "match3.error.levelsettings.targets.similartypes.msg":
                    return "некорректно создан уровень";
                case "match3.error.levelsettings.targets.similartypes.content":
                    return "одинаковый тип целей";
                // Double-cell errors: more than one counter, double cells with no counter, a
                // counter with no double cells, and a chain placed on a double cell. The unicorn
                // pair in between rejects a unicorn placed without carpets.
                case "match3.error.levelsettings.doublecells.somuchcounters.msg":
                    return "некорректно создан уровень";
                case "match3.error.levelsettings.doublecells.somuchcounters.content":
                    return
                        "на уровне не может находиться больше одного счетчика для переворачивающихся клеток";
                case "match3.error.levelsettings.unicorn.withoutcarpets.msg":
                    return "некорректно создан уровень";
                case "match3.error.levelsettings.unicorn.withoutcarpets.content":
                    return "на уровне не может находиться единорог без подложек";
                case "match3.error.levelsettings.doublecells.nocounters.msg":
                    return "некорректно создан уровень";
                case "match3.error.levelsettings.doublecells.nocounters.content":
                    return
                        "на уровне должен быть один счетчик при наличии переворачивающихся клеток";
                case "match3.error.levelsettings.doublecells.nodoublecells.msg":
                    return "некорректно создан уровень";
                case "match3.error.levelsettings.doublecells.nodoublecells.content":
                    return
                        "на уровне нет переворачивающихся клеток, однако счетчик присутствует";
                case "match3.error.levelsettings.doublecells.haschain.msg":
                    return "некорректно создан уровень";
                case "match3.error.levelsettings.doublecells.haschain.content":
                    return
                        "на переворачивающейся клетке не может находиться цепь";
                // Random-colour errors: no global settings while random-colour elements exist, a
                // colour repeated across settings, a missing weight, and a layout that cannot be
                // built with the given random-colour settings.
                case "match3.error.levelsettings.randomcolors.nosettings.msg":
                    return "некорректно создан уровень";
                case "match3.error.levelsettings.randomcolors.nosettings.content":
                    return
                        "на уровне не настроены глобальные настройки для рандомных цветов, однако элементы радномного цвета присутствуют";
                case "match3.error.levelsettings.randomcolors.similarcolor.msg":
                    return "некорректно создан уровень";
                case "match3.error.levelsettings.randomcolors.similarcolor.content":
                    return "в нескольких настройках рандомного цвета присутствует одинаковый цвет";
                case "match3.error.levelsettings.randomcolors.invalidweight.msg":
                    return "некорректно создан уровень";
                case "match3.error.levelsettings.randomcolors.invalidweight.content":
                    return "не выставлен вес в настройках рандомного цвета";
                case "match3.error.levelsettings.randomcolors.badcreation.msg":
                    return "некорректно создан уровень";
                case "match3.error.levelsettings.randomcolors.badcreation.content":
                    return
                        "не возможно создать уровень с данным расположением и настройками элементов рандомного цвета";
                case "match3.error.tutorial.steps.pressnofade.content":
                    return "некорректно создан уровень";
                case "match3.error.tutorial.steps.pressnofade.msg":
                    return "нельзя показать текст нажмите для продолжения и не показывать fade";
                // The start window header and the short target descriptions below are fixed
                // Russian literals, one for each target kind: balloon, box, carpet, color6,
                // lightstar, stone, unicorn and weight.
                case "match3.targets.windows.start.header":
                    return "цели на уровне";
                case "match3.targets.descriptions.balloon.small":
                    return "Доведи вверх шарики";
                case "match3.targets.descriptions.box.small":
                    return "Устрани шкатулки";
                case "match3.targets.descriptions.carpet.small":
                    return "Устрани подложки";
                case "match3.targets.descriptions.color6.small":
                    return "Набери необходимое количество элементов нужного цвета";
                case "match3.targets.descriptions.lightstar.small":
                    return "Собери звездочки";
                case "match3.targets.descriptions.stone.small":
                    return "Устрани камни";
                case "match3.targets.descriptions.unicorn.small":
                    return "Найди единорогов";
                case "match3.targets.descriptions.weight.small":
                    return "Доведи вниз гирьки";
                case "match3.tutorial.press_to_continue":
                    // Like the bomb bonus message, this key is looked up in I2 rather than
                    // returned as a literal.
                    return LocalizationManager.GetTermTranslation (key);
                // The diamond, sand and crystal ball descriptions come after the tutorial key in
                // the listing but follow the same literal pattern as the other target
                // descriptions.
                case "match3.targets.descriptions.diamond.small":
                    return "Соберите нужное кол-во алмазов";
                case "match3.targets.descriptions.sand.small":
                    return "Соберите нужное кол-во песка";
                case "match3.targets.descriptions.crystalballTarget.small":
                    return "Соберите нужное кол-во хрустальных шаров";
                case "match3.skip.all.tutorial":
                    // The skip-tutorial text is the third and last key that goes to I2.
                    return LocalizationManager.GetTermTranslation(key);
                default:
                    // The log message does not include the key. A null key also ends up here,
                    // because a string switch with no null case sends null to default.
                    Debug.LogError("Localization key not found");
                    break;
            }
            // Reached only from the default branch, since every case returns directly.
            return string.Empty;
        }

        public static AudioClip GetAudio(string key)
        {
            // Returns null for every key, so callers must handle a missing clip.
            return null;
        }

        public static Texture GetTexture(string key)
        {
            // Returns null for every key, so callers must handle a missing texture.
            return null;
        }

        public static string GetTutorialString(string key, string def)
        {
            string text = LocalizationManager.GetTermTranslation(key);
            // A null or empty translation falls back to def. For example, a term with no text
            // returns the default given by the caller, and if def is also null the result is null.
            if (string.IsNullOrEmpty(text))
            {
                text = def;
            }
            return text;
        }
    }
}
