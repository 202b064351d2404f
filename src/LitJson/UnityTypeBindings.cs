/*
 * Teaches LitJson's JsonMapper to write Unity value types as plain JSON objects and to convert
 * numbers read as double into float. Unity calls Register automatically at subsystem registration,
 * before any scene loads, and the registered flag makes later calls return early after the log
 * line. writeVector3 is kept as a local delegate so Bounds can reuse it for its nested objects.
 * Floating-point components are written as doubles and integer components as longs.
 */
using System;
using UnityEngine;
using LitJson.Extensions;

namespace LitJson
{
    // 通常不需要手动调用。
    public static class UnityTypeBindings
    {
        /// <summary>
        /// Set on the first Register call so the mappings are added only once.
        /// </summary>
        private static bool registered = false;

        [RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType.SubsystemRegistration)]
        public static void Register()
        {
            // Runs before the guard, so it logs on every call, repeated ones included.
            Debug.Log("UnityTypeBindings");
            if (registered)
            {
                return;
            }

            registered = true;

            //Note:Vector3和Vector2在反射读取字段的时候读不到字段，所以需要手动定义自己的writer
            JsonMapper.RegisterExporter<float>((float obj, JsonWriter writer) =>
            {
                // Widened to double so the writer's double overload is used, e.g. 0.5f is written
                // as the number 0.5.
                writer.Write(Convert.ToDouble(obj));
            });


            // JSON numbers come back as double; this converts them when the target member is a
            // float.
            JsonMapper.RegisterImporter<double, float>((value) =>
            {
                return Convert.ToSingle(value);
            });

            // Writes an object with x and y members, e.g. Vector2(1, 2) gives x = 1 and y = 2.
            Action<Vector2, JsonWriter> writeVector2 = (v, w) =>
            {
                w.WriteObjectStart();
                w.WriteProperty("x", (double)v.x);
                w.WriteProperty("y", (double)v.y);
                w.WriteObjectEnd();
            };

            JsonMapper.RegisterExporter<Vector2>((v, w) => writeVector2(v, w));


            // Stored as a delegate so the Bounds exporter can emit its center and size in this
            // same layout.
            Action<Vector3, JsonWriter> writeVector3 = (v, w) =>
            {
                w.WriteObjectStart();
                w.WriteProperty("x", (double)v.x);
                w.WriteProperty("y", (double)v.y);
                w.WriteProperty("z", (double)v.z);
                w.WriteObjectEnd();
            };

            JsonMapper.RegisterExporter<Vector3>((v, w) => writeVector3(v, w));

            JsonMapper.RegisterExporter<Vector4>((v, w) =>
            {
                w.WriteObjectStart();
                w.WriteProperty("x", (double)v.x);
                w.WriteProperty("y", (double)v.y);
                w.WriteProperty("z", (double)v.z);
                w.WriteProperty("w", (double)v.w);
                w.WriteObjectEnd();
            });

            // Same x, y, z, w layout as Vector4, holding the raw quaternion components rather than
            // Euler angles.
            JsonMapper.RegisterExporter<Quaternion>((v, w) =>
            {
                w.WriteObjectStart();
                w.WriteProperty("x", (double)v.x);
                w.WriteProperty("y", (double)v.y);
                w.WriteProperty("z", (double)v.z);
                w.WriteProperty("w", (double)v.w);
                w.WriteObjectEnd();
            });

            JsonMapper.RegisterExporter<Color>((v, w) =>
            {
                w.WriteObjectStart();
                w.WriteProperty("r", (double)v.r);
                w.WriteProperty("g", (double)v.g);
                w.WriteProperty("b", (double)v.b);
                w.WriteProperty("a", (double)v.a);
                w.WriteObjectEnd();
            });

            // Color32 channels are bytes from 0 to 255, written as integers, unlike Color's float
            // channels.
            JsonMapper.RegisterExporter<Color32>((v, w) =>
            {
                w.WriteObjectStart();
                w.WriteProperty("r", (long)v.r);
                w.WriteProperty("g", (long)v.g);
                w.WriteProperty("b", (long)v.b);
                w.WriteProperty("a", (long)v.a);
                w.WriteObjectEnd();
            });

            // Produces two nested objects, center and size, each in the x, y, z layout.
            JsonMapper.RegisterExporter<Bounds>((v, w) =>
            {
                w.WriteObjectStart();
                w.WritePropertyName("center");
                writeVector3(v.center, w);
                w.WritePropertyName("size");
                writeVector3(v.size, w);
                w.WriteObjectEnd();
            });

            JsonMapper.RegisterExporter<Rect>((v, w) =>
            {
                w.WriteObjectStart();
                w.WriteProperty("x", (double)v.x);
                w.WriteProperty("y", (double)v.y);
                w.WriteProperty("width", (double)v.width);
                w.WriteProperty("height", (double)v.height);
                w.WriteObjectEnd();
            });


            // Integer offsets, written in top, left, bottom, right order.
            JsonMapper.RegisterExporter<RectOffset>((v, w) =>
            {
                w.WriteObjectStart();
                w.WriteProperty("top", (long)v.top);
                w.WriteProperty("left", (long)v.left);
                w.WriteProperty("bottom", (long)v.bottom);
                w.WriteProperty("right", (long)v.right);
                w.WriteObjectEnd();
            });
        }


    }
}
