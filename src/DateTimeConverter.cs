/*
 * Turns a DateTime into a JSON object with only the keys "y", "m" and "d" for year, month and day,
 * and builds it back from those keys. The time of day and the kind are lost on a round trip.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

public class DateTimeConverter : JsonConverter {
	
    public DateTimeConverter() {}
    public override bool CanConvert(Type t) { return t == typeof(DateTime); }

    public override Dictionary<string, object> WriteJson(Type type, object value) {
        DateTime d = (DateTime)value;
        Dictionary<string, object> o = new Dictionary<string, object>();
        o.Add("y", d.Year);
        o.Add("m", d.Month);
        o.Add("d", d.Day);
        return o;
    }

    public override object ReadJson(Type type, Dictionary<string, object> value) {
        // Each value goes through ToString and int.Parse, so any numeric JSON type is accepted. A
        // missing key or non-numeric text throws.
        int year = int.Parse(value["y"].ToString());
        int month = int.Parse(value["m"].ToString());
        int day = int.Parse(value["d"].ToString());
        DateTime d = new DateTime(year, month, day);
        return d;
    }
}
