/*
 * Holds a static lookup table that gives the display name of each numeric point-of-interest type
 * in several languages. The outer key is the type code and the inner key is a language tag such as
 * "en", "en-GB", "fr" or "ru". Reading a name takes two lookups: first the code, then the
 * language, for example International[4]["fr"] gives "Radar de tronçon". Not every code has every
 * language: only -2 and 1 to 4 carry an "en-GB" entry, so a caller asking for British English on
 * other codes must fall back to "en" itself. The whole table is built once, when the class is
 * first used.
 */
using System;
using System.Collections.Generic;

namespace SpeedtrapAlertAndroid
{
    /// <summary>
    /// A static class with a single public field and no methods. Callers read or search the table
    /// directly, so any language fallback or missing-code handling lives in the calling code.
    /// </summary>
    public static class POITypeNames
    {
        /// <summary>
        /// The collection initializer calls Add for every pair, so a repeated type code or repeated
        /// language tag would throw ArgumentException during type initialization. The first use of
        /// the class would then fail with TypeInitializationException. Inner keys use the default
        /// ordinal, case-sensitive string comparer, so "en-gb" does not match "en-GB". The indexer
        /// throws KeyNotFoundException for a missing code or language, while TryGetValue returns
        /// false. For example, International[5]["en-GB"] throws, but International[5]["en"] returns
        /// "Risk of mobile speed camera". Entry order in the source has no effect on lookups.
        /// </summary>
        public static Dictionary<int, Dictionary<string, string>> International = new Dictionary<int, Dictionary<string, string>>()
        {
            { -2, new Dictionary<string, string>() { { "en", "POI eraser" }, { "en-GB", "POI eraser" }, { "fr", "Effaceur de POI " }, { "ru", "Точка-ластик" } } },

            // Types of POI for Android
            { 1, new Dictionary<string, string>() { { "en", "Fixed speed camera" }, { "en-GB", "Speed camera" }, { "fr", "Radar fixe" }, { "ru", "Камера скорости" } } },
            { 2, new Dictionary<string, string>() { { "en", "Redlight and speed camera" }, { "en-GB", "Redlight and speed camera" }, { "fr", "Radar de feu rouge et de vitesse" }, { "ru", "Совмещенная камера светофора и скорости" } } },
            { 3, new Dictionary<string, string>() { { "en", "Redlight camera" }, { "en-GB", "Redlight camera" }, { "fr", "Radar de feu rouge" }, { "ru", "Камера светофора" } } },
            { 4, new Dictionary<string, string>() { { "en", "Average speed camera" }, { "en-GB", "Average speed check" }, { "fr", "Radar de tronçon" }, { "ru", "Контроль средней" } } },
            { 5, new Dictionary<string, string>() { { "en", "Risk of mobile speed camera" }, { "fr", "Radar mobile possible" }, { "ru", "Риск мобильной засады" } } },
            { 100001, new Dictionary<string, string>() { { "en", "Variable speed camera" }, { "fr", "Radar à vitesse variable" }, { "ru", "Камера нефиксированной скорости" } } },
            { 100010, new Dictionary<string, string>() { { "en", "Average speed check start" }, { "fr", "Radar de tronçon début" }, { "ru", "Контроль средней старт" } } },
            { 100011, new Dictionary<string, string>() { { "en", "Average speed check end" }, { "fr", "Radar de tronçon fin" }, { "ru", "Контроль средней финиш" } } },
            { 100012, new Dictionary<string, string>() { { "en", "Average speed check middle" }, { "fr", "Radar de tronçon milieu" }, { "ru", "Контроль средней промежуточный" } } },
            { 100013, new Dictionary<string, string>() { { "en", "Average speed check virtual end" }, { "fr", "Radar virtuel de tronçon: fin" }, { "ru", "Контроль средней виртуальный финиш" } } },
            { 100014, new Dictionary<string, string>() { { "en", "Average and instant speed camera" }, { "fr", "Radar de tronçon et radar fixe" }, { "ru", "Комплекс контроля + средняя" } } },
            { 100015, new Dictionary<string, string>() { { "en", "Average and instant speed camera start" }, { "fr", "Début de radar de tronçon et radar fixe" }, { "ru", "Комплекс контроля + средняя старт" } } },
            { 100016, new Dictionary<string, string>() { { "en", "Average and instant speed camera finish" }, { "fr", "Fin de radar de tronçon et radar fixe" }, { "ru", "Комплекс контроля + средняя финиш" } } },
            { 100020, new Dictionary<string, string>() { { "en", "Tunnel speed camera" }, { "fr", "Radar dans tunnel" }, { "ru", "Камера в туннеле" } } },
            { 100021, new Dictionary<string, string>() { { "en", "Tunnel exit speed camera" }, { "fr", "Radar en sortie de tunnel" }, { "ru", "Камера в конце туннеля" } } },
            { 100030, new Dictionary<string, string>() { { "en", "Discriminating vehicles speed camera" }, { "fr", "Radar discriminant" }, { "ru", "Радар дискриминант" } } },
            { 100040, new Dictionary<string, string>() { { "en", "Multifunction speed camera" }, { "fr", "Radar tourelle" }, { "ru", "Комплекс контроля" } } },
            { 100050, new Dictionary<string, string>() { { "en", "Autonomous radar" }, { "fr", "Radar autonome" }, { "ru", "Автономный радар" } } },
            { 100051, new Dictionary<string, string>() { { "en", "Roadworks speed camera" }, { "fr", "Radar de chantier" }, { "ru", "Контроль скорости на участке работ" } } },
            { 100060, new Dictionary<string, string>() { { "en", "GATSO" }, { "fr", "GATSO" }, { "ru", "GATSO" } } },
            { 100070, new Dictionary<string, string>() { { "en", "Speed camera" }, { "fr", "Radar fixe" }, { "ru", "Радар-Стрелка" } } },
            { 100071, new Dictionary<string, string>() { { "en", "Video camera" }, { "fr", "Caméra vidéo" }, { "ru", "Стрелка-Видеоблок" } } },
            { 100200, new Dictionary<string, string>() { { "en", "Distance camera" }, { "fr", "Radar de distance" }, { "ru", "Камера дистанции" } } },
            { 100201, new Dictionary<string, string>() { { "en", "Obligatory stop" }, { "fr", "Radar de stop" }, { "ru", "Обязательный Стоп" } } },
            { 100202, new Dictionary<string, string>() { { "en", "No overtaking" }, { "fr", "Pas de dépassement" }, { "ru", "Контроль обгона" } } },
            { 100203, new Dictionary<string, string>() { { "en", "Bus lane control" }, { "fr", "Contrôle de voie de bus" }, { "ru", "Контроль выделенной полосы" } } },
            { 100204, new Dictionary<string, string>() { { "en", "Traffic limited zone" }, { "fr", "Zone de trafic limitée" }, { "ru", "Зона ограниченного трафика" } } },
            { 100205, new Dictionary<string, string>() { { "en", "Stop and parking camera" }, { "fr", "Radar d'arrêt et de parking" }, { "ru", "Камера остановки и парковки" } } },
            { 100206, new Dictionary<string, string>() { { "en", "Crosswalk camera" }, { "fr", "Caméra de passage pour piétons" }, { "ru", "Камера перехода" } } },
            { 100220, new Dictionary<string, string>() { { "en", "Railway crossing" }, { "fr", "Radar de passage à niveau" }, { "ru", "Железнодорожный переезд" } } },
            { 100230, new Dictionary<string, string>() { { "en", "Police station" }, { "fr", "Poste de police" }, { "ru", "Пост ДПС" } } },
            { 100240, new Dictionary<string, string>() { { "en", "Traffic camera" }, { "fr", "Caméra de circulation" }, { "ru", "Камера видеоконтроля" } } },
            { 100250, new Dictionary<string, string>() { { "en", "Weigh in motion" }, { "fr", "Système de pesée poids-lourds" }, { "ru", "Грузовой контроль" } } },
            { 100300, new Dictionary<string, string>() { { "en", "Fake speed camera" }, { "fr", "Faux radar" }, { "ru", "Муляж камеры" } } },
            { 100400, new Dictionary<string, string>() { { "en", "Mobile speed camera" }, { "fr", "Radar mobile" }, { "ru", "Мобильная засада" } } },
            { 100401, new Dictionary<string, string>() { { "en", "Bridge mobile camera" }, { "fr", "Radar mobile sur pont" }, { "ru", "Мобильная засада на мосту" } } },
            { 100402, new Dictionary<string, string>() { { "en", "Hidden mobile camera" }, { "fr", "Radar mobile caché" }, { "ru", "Скрытый радар" } } },
            { 100403, new Dictionary<string, string>() { { "en", "Police" }, { "fr", "Police" }, { "ru", "Полиция" } } },
            { 100404, new Dictionary<string, string>() { { "en", "Mobile section camera" }, { "fr", "Radar de tronçon mobile" }, { "ru", "Мобильная засада с контролем средней" } } },
            { 100500, new Dictionary<string, string>() { { "en", "Crosswalk" }, { "fr", "Passage piéton" }, { "ru", "Пешеходный переход" } } },
            { 100501, new Dictionary<string, string>() { { "en", "Speed limit sign" }, { "fr", "Limitation de vitesse" }, { "ru", "Ограничение скорости" } } },
            { 100502, new Dictionary<string, string>() { { "en", "Speed bump" }, { "fr", "Dos d'âne" }, { "ru", "Лежачий полицейский" } } },
            { 100503, new Dictionary<string, string>() { { "en", "Uneven road" }, { "fr", "Conditions dangereuses" }, { "ru", "Плохая дорога" } } },
            { 100504, new Dictionary<string, string>() { { "en", "Dangerous turn" }, { "fr", "Virage dangereux" }, { "ru", "Опасный поворот" } } },
            { 100505, new Dictionary<string, string>() { { "en", "Dangerous crossroads" }, { "fr", "Carrefour dangereux" }, { "ru", "Опасный перекресток" } } },
            { 100510, new Dictionary<string, string>() { { "en", "Black spot" }, { "fr", "Zone accidentogène" }, { "ru", "Аварийная зона" } } },
            { 100520, new Dictionary<string, string>() { { "en", "Speed limit 20 zone" }, { "fr", "Zone 20" }, { "ru", "Зона ограничения 20" } } },
            { 100521, new Dictionary<string, string>() { { "en", "Speed limit 30 zone" }, { "fr", "Zone 30" }, { "ru", "Зона ограничения 30" } } },
            { 100522, new Dictionary<string, string>() { { "en", "Residental area" }, { "fr", "Zone résidentielle" }, { "ru", "Жилая зона" } } },
            { 100523, new Dictionary<string, string>() { { "en", "School speed zone" }, { "fr", "Zone scolaire" }, { "ru", "Школьная зона" } } },
            { 100526, new Dictionary<string, string>() { { "en", "Road danger" }, { "fr", "Autre danger" }, { "ru", "Дорожная опасность" } } },
            { 100525, new Dictionary<string, string>() { { "en", "Toll road" }, { "fr", "Péage" }, { "ru", "Платная дорога" } } },
            { 100540, new Dictionary<string, string>() { { "en", "Agglomeration entry" }, { "fr", "Entrée d'agglomération" }, { "ru", "Населенный пункт" } } },
            { 100590, new Dictionary<string, string>() { { "en", "Proximity alert" }, { "fr", "Alerte de proximité" }, { "ru", "Предупреждение о приближении" } } },
            { 100600, new Dictionary<string, string>() { { "en", "Accident" }, { "fr", "Accident" }, { "ru", "Авария" } } },
            { 100601, new Dictionary<string, string>() { { "en", "Object on road" }, { "fr", "Obstacle" }, { "ru", "Объект на дороге" } } },
            { 100602, new Dictionary<string, string>() { { "en", "Roadworks" }, { "fr", "Travaux" }, { "ru", "Дорожные работы" } } },
        };
    }
}
