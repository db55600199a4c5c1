// Writes the game's blank placeholder content (textures, sounds, models) into the Content folder given as the argument.
// Fonts are built by the MonoGame content builder instead (see build-content.sh); only ShlopFont's line spacing is set
// here. The .xnb layouts follow MonoGame's
// content readers (ModelReader, VertexBufferReader, IndexBufferReader, BasicEffectReader, SkinnedEffectReader,
// SoundEffectReader): uncompressed, platform 'd' (DesktopGL), version 5.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ContentBuilder
{
    static class Program
    {
        const string Readers = "Microsoft.Xna.Framework.Content.";

        static readonly VertexElement[] BoxVertex =
        {
            new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
            new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
            new VertexElement(24, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),
        };

        static readonly VertexElement[] SkinnedVertex =
        {
            BoxVertex[0], BoxVertex[1], BoxVertex[2],
            new VertexElement(32, VertexElementFormat.Byte4, VertexElementUsage.BlendIndices, 0),
            new VertexElement(36, VertexElementFormat.Vector4, VertexElementUsage.BlendWeight, 0),
        };

        static string content;

        static void Main(string[] args)
        {
            content = args[0];

            LineSpacing("ShlopFont", 43);

            Png("DevSplash", 1280, 720, new Color(30, 30, 40));
            Png("StartScreen", 1280, 720, new Color(40, 20, 20));
            Png("MainMenu", 1280, 720, new Color(20, 40, 30));
            Png("ControlScreen", 1280, 720, new Color(20, 30, 50));
            Png("HUDInfo", 1280, 720, new Color(50, 40, 20));
            Png("LoadOutScreen", 1280, 720, new Color(40, 40, 40));
            Png("PurchaseAmmoScreen", 1280, 720, new Color(30, 45, 45));
            Png("BuyScreen", 1280, 720, new Color(45, 30, 45));
            Png("BlackHalfAlpha", 1280, 720, new Color(0, 0, 0, 128));
            Png("WhiteSquare", 16, 16, Color.White);
            Png("Play", 300, 60, new Color(60, 120, 60));
            Png("Controls", 300, 60, new Color(60, 60, 120));
            Png("Purchase", 300, 60, new Color(120, 110, 40));
            Png("Title", 300, 60, new Color(110, 50, 50));
            Png("RevolverIcon", 64, 32, new Color(150, 150, 160));
            Png("GameOverBanner", 600, 150, new Color(140, 20, 20));
            Png("GoingUp", 400, 100, new Color(40, 100, 140));
            Png("GoingDown", 400, 100, new Color(100, 60, 140));
            Png("Returning", 400, 100, new Color(60, 130, 90));
            Png("Bubble", 64, 64, new Color(170, 210, 240));
            Png("Fire", 64, 64, new Color(250, 140, 30));
            Png("Smoke", 64, 64, new Color(120, 120, 120));
            Png("Blood", 64, 64, new Color(110, 0, 0));
            Png("Floor0", 64, 64, new Color(90, 90, 90));
            Png("Floor1", 64, 64, new Color(100, 80, 60));
            Png("Ceiling0", 64, 64, new Color(150, 150, 150));
            Png("Ceiling1", 64, 64, new Color(130, 115, 95));

            foreach (string name in new[] { "MenuMusic", "CityMusic", "DungeonMusic" })
            {
                Sound(name, 3000);
            }
            foreach (string name in new[] { "Click", "ErrorSound", "EngineStart", "fletcher_02", "gun_mono",
                "Footsteps_Concrete", "ZombieYells" })
            {
                Sound(name, 300);
            }

            Vector3 cube = new Vector3(2);
            BoxModel("BrickCube1", Vector3.Zero, cube, new Vector3(0.6f));
            BoxModel("BrickCube2", Vector3.Zero, cube, new Vector3(0.5f));
            BoxModel("BrickCube3", Vector3.Zero, cube, new Vector3(0.7f, 0.65f, 0.6f));
            BoxModel("FloorFlat", Vector3.Zero, cube, new Vector3(0.45f, 0.4f, 0.35f));
            BoxModel("BlockDoor", Vector3.Zero, cube, new Vector3(0.45f, 0.3f, 0.15f));
            BoxModel("BuildingBlock", Vector3.Zero, cube, new Vector3(0.55f, 0.5f, 0.5f));
            BoxModel("Bucket", new Vector3(0, 0.15f, 0), new Vector3(0.3f), new Vector3(0.4f, 0.4f, 0.5f));
            BoxModel("Barrels", new Vector3(0, 0.375f, 0), new Vector3(1.5f, 0.75f, 1.5f), new Vector3(0.3f, 0.35f, 0.25f));
            BoxModel("Barrel", new Vector3(0, 0.25f, 0), new Vector3(0.5f), new Vector3(0.35f, 0.4f, 0.3f));
            BoxModel("Crate", new Vector3(0, 0.25f, 0), new Vector3(0.5f), new Vector3(0.6f, 0.45f, 0.25f));
            BoxModel("Ladder", new Vector3(0, 1, 0), new Vector3(0.6f, 2, 0.2f), new Vector3(0.5f, 0.35f, 0.2f));
            for (int i = 0; i < 5; i++)
            {
                BoxModel("Weapon" + i, Vector3.Zero, new Vector3(3 + 0.25f * i, 0.4f + 0.1f * i, 0.4f),
                    new Vector3(0.2f + 0.08f * i, 0.2f + 0.04f * i, 0.2f));
            }

            // The city ground: a flat box with its top at y = 0, tagged with a flat 2 x 2 height map (scale, width,
            // height, then the heights with x the outer loop).
            BoxModel("Ground", new Vector3(0, -0.1f, 0), new Vector3(200, 0.2f, 200), new Vector3(0.3f, 0.35f, 0.3f),
                "AdventureRPG.HeightMapInfoReader, AdventureRPG", w =>
                {
                    w.Write(1f);
                    w.Write(2);
                    w.Write(2);
                    for (int i = 0; i < 4; i++)
                    {
                        w.Write(0f);
                    }
                });

            Zombie();
        }

        /// <summary>
        /// The menus and the store's cursor step 43 px a line, more than the narrow placeholder face gives and more
        /// than a .spritefont can say, so it is written into the built font, after what SpriteFontReader reads first:
        /// the texture, the glyph and cropping rectangles and the characters. The glyphs move down by half the added
        /// space (their cropping Y), so they keep to the middle of the line.
        /// </summary>
        static void LineSpacing(string font, int lineSpacing)
        {
            using FileStream file = File.Open(Path.Combine(content, "Fonts", font + ".xnb"), FileMode.Open);
            BinaryReader r = new BinaryReader(file, Encoding.UTF8, true);
            BinaryWriter w = new BinaryWriter(file);
            r.ReadBytes(10);                    // XNBd, version, flags, file size
            int readers = r.Read7BitEncodedInt();
            for (int i = 0; i < readers; i++)
            {
                r.ReadString();
                r.ReadInt32();
            }
            r.Read7BitEncodedInt();             // shared resources
            r.Read7BitEncodedInt();             // the font's reader
            r.Read7BitEncodedInt();             // the texture's reader
            r.ReadBytes(12);                    // format, width, height
            int levels = r.ReadInt32();
            for (int i = 0; i < levels; i++)
            {
                r.ReadBytes(r.ReadInt32());
            }
            r.Read7BitEncodedInt();
            r.ReadBytes(16 * r.ReadInt32());    // glyphs
            r.Read7BitEncodedInt();
            int glyphs = r.ReadInt32();
            long cropping = file.Position;
            r.ReadBytes(16 * glyphs);
            r.Read7BitEncodedInt();
            int characters = r.ReadInt32();
            for (int i = 0; i < characters; i++)
            {
                r.ReadChar();
            }
            int drop = (lineSpacing - r.ReadInt32()) / 2;
            file.Position -= 4;
            w.Write(lineSpacing);

            for (int i = 0; i < glyphs; i++)
            {
                file.Position = cropping + 16 * i + 4;
                int y = r.ReadInt32();
                file.Position -= 4;
                w.Write(y + drop);
            }
        }

        /// <summary>
        /// A single-colour RGBA PNG in Textures/.
        /// </summary>
        static void Png(string name, int width, int height, Color colour)
        {
            byte[] raw = new byte[height * (width * 4 + 1)];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int at = y * (width * 4 + 1) + 1 + x * 4;
                    raw[at] = colour.R;
                    raw[at + 1] = colour.G;
                    raw[at + 2] = colour.B;
                    raw[at + 3] = colour.A;
                }
            }
            MemoryStream pixels = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(pixels, CompressionLevel.SmallestSize, true))
            {
                zlib.Write(raw);
            }

            byte[] header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, width);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
            header[8] = 8;  // bits per channel
            header[9] = 6;  // RGBA

            using FileStream file = Create("Textures/" + name + ".png");
            file.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(file, "IHDR", header);
            Chunk(file, "IDAT", pixels.ToArray());
            Chunk(file, "IEND", Array.Empty<byte>());
        }

        static void Chunk(Stream file, string type, byte[] data)
        {
            byte[] typed = new byte[4 + data.Length];
            Encoding.ASCII.GetBytes(type, typed);
            data.CopyTo(typed, 4);
            byte[] number = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(number, data.Length);
            file.Write(number);
            file.Write(typed);
            BinaryPrimitives.WriteUInt32BigEndian(number, Crc32(typed));
            file.Write(number);
        }

        static uint Crc32(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            return ~crc;
        }

        /// <summary>
        /// A silent SoundEffect in ZombieAudio/: 16-bit mono PCM at 22050 Hz.
        /// </summary>
        static void Sound(string name, int milliseconds)
        {
            int samples = 22050 * milliseconds / 1000;
            Xnb("ZombieAudio/" + name, new[] { Readers + "SoundEffectReader" }, 0, w =>
            {
                w.Write7BitEncodedInt(1);
                w.Write(18);            // WAVEFORMATEX size
                w.Write((short)1);      // PCM
                w.Write((short)1);      // channels
                w.Write(22050);         // samples per second
                w.Write(22050 * 2);     // bytes per second
                w.Write((short)2);      // block align
                w.Write((short)16);     // bits per sample
                w.Write((short)0);      // extra size
                w.Write(samples * 2);
                w.Write(new byte[samples * 2]);
                w.Write(0);             // loop start
                w.Write(samples);       // loop length
                w.Write(milliseconds);
            });
        }

        /// <summary>
        /// A box model: one bone, one mesh part of 24 VertexPositionNormalTexture vertices and 36 indices, BasicEffect
        /// in the given diffuse colour, optionally a Tag written for the named reader.
        /// </summary>
        static void BoxModel(string name, Vector3 center, Vector3 size, Vector3 colour,
            string tagReader = null, Action<BinaryWriter> tag = null)
        {
            MemoryStream vertices = new MemoryStream();
            List<ushort> indices = new List<ushort>();
            Box(new BinaryWriter(vertices), indices, center, size, -1);
            Model(name, BoxVertex, 32, vertices.ToArray(), indices, new BoundingSphere(center, size.Length() / 2),
                colour, tagReader, tag);
        }

        /// <summary>
        /// Appends a box's 24 vertices (4 a face, texture coordinates 0..1 on each face) and 36 indices (clockwise
        /// seen from outside). A bone of 0 or more also writes BlendIndices and BlendWeight binding the box to it.
        /// </summary>
        static void Box(BinaryWriter v, List<ushort> indices, Vector3 center, Vector3 size, int bone)
        {
            Vector3 half = size / 2;
            foreach (Vector3 normal in new[] { Vector3.Right, Vector3.Left, Vector3.Up, Vector3.Down,
                Vector3.Backward, Vector3.Forward })
            {
                Vector3 up = normal.Y == 0 ? Vector3.Up : new Vector3(0, 0, -normal.Y);
                Vector3 right = Vector3.Cross(up, normal);
                int first = indices.Count / 6 * 4;
                for (int i = 0; i < 4; i++)
                {
                    float s = i < 2 ? -1 : 1;
                    float t = i == 1 || i == 2 ? 1 : -1;
                    Write(v, center + half * (normal + right * s + up * t));
                    Write(v, normal);
                    v.Write((s + 1) / 2);
                    v.Write((1 - t) / 2);
                    if (bone >= 0)
                    {
                        v.Write(new byte[] { (byte)bone, 0, 0, 0 });
                        Write(v, Vector4.UnitX);
                    }
                }
                foreach (int corner in new[] { 0, 1, 2, 0, 2, 3 })
                {
                    indices.Add((ushort)(first + corner));
                }
            }
        }

        /// <summary>
        /// A Model .xnb: one root bone, one mesh with one part; BasicEffect without a texture, or for skinned vertices
        /// SkinnedEffect with the white texture Models/ZombieSkin.
        /// </summary>
        static void Model(string name, VertexElement[] elements, int stride, byte[] vertices, List<ushort> indices,
            BoundingSphere sphere, Vector3 colour, string tagReader, Action<BinaryWriter> tag)
        {
            bool skinned = elements == SkinnedVertex;
            List<string> readers = new List<string>
            {
                Readers + "ModelReader", Readers + "StringReader", Readers + "VertexBufferReader",
                Readers + "VertexDeclarationReader", Readers + "IndexBufferReader",
                Readers + (skinned ? "SkinnedEffectReader" : "BasicEffectReader"),
            };
            if (tagReader != null)
            {
                readers.Add(tagReader);
            }
            int vertexCount = vertices.Length / stride;

            Xnb("Models/" + name, readers.ToArray(), 3, w =>
            {
                w.Write7BitEncodedInt(1);       // ModelReader
                w.Write(1u);                    // bones
                w.Write7BitEncodedInt(2);
                w.Write("Root");
                Write(w, Matrix.Identity);
                w.Write((byte)0);               // no parent
                w.Write(0u);                    // no children

                w.Write(1);                     // meshes
                w.Write7BitEncodedInt(2);
                w.Write(name);
                w.Write((byte)1);               // parent bone: the root
                Write(w, sphere.Center);
                w.Write(sphere.Radius);
                w.Write7BitEncodedInt(0);       // no mesh tag
                w.Write(1);                     // parts
                w.Write(0);                     // vertex offset
                w.Write(vertexCount);
                w.Write(0);                     // start index
                w.Write(indices.Count / 3);     // primitives
                w.Write7BitEncodedInt(0);       // no part tag
                w.Write7BitEncodedInt(1);       // shared resources: vertex buffer, index buffer, effect
                w.Write7BitEncodedInt(2);
                w.Write7BitEncodedInt(3);

                w.Write((byte)1);               // root bone
                if (tag == null)
                {
                    w.Write7BitEncodedInt(0);
                }
                else
                {
                    w.Write7BitEncodedInt(7);
                    tag(w);
                }

                w.Write7BitEncodedInt(3);       // VertexBufferReader
                w.Write(stride);
                w.Write(elements.Length);
                foreach (VertexElement element in elements)
                {
                    w.Write(element.Offset);
                    w.Write((int)element.VertexElementFormat);
                    w.Write((int)element.VertexElementUsage);
                    w.Write(element.UsageIndex);
                }
                w.Write((uint)vertexCount);
                w.Write(vertices);

                w.Write7BitEncodedInt(5);       // IndexBufferReader
                w.Write(true);                  // 16 bits
                w.Write(indices.Count * 2);
                foreach (ushort index in indices)
                {
                    w.Write(index);
                }

                w.Write7BitEncodedInt(6);       // the effect's reader
                if (skinned)
                {
                    w.Write("ZombieSkin");      // SkinnedEffect always samples a texture: Models/ZombieSkin
                    w.Write(4);                 // weights per vertex
                }
                else
                {
                    w.Write("");                // no texture
                }
                Write(w, colour);               // diffuse
                Write(w, Vector3.Zero);         // emissive
                Write(w, Vector3.Zero);         // specular
                w.Write(16f);                   // specular power
                w.Write(1f);                    // alpha
                if (!skinned)
                {
                    w.Write(false);             // vertex colours
                }
            });
        }

        /// <summary>
        /// The skinned zombie: 14 bones (feet at y = 0, facing -Z), a box per body part bound rigidly to its bone,
        /// a SkinningData Tag with looping clips of about a second, and its white skin texture.
        /// </summary>
        static void Zombie()
        {
            // Bind positions (model space) and parents: 0 hips, 1 spine, 2 upper spine, 3 chest, 4/5 left upper/lower
            // arm, 6/7 right upper/lower arm, 8/9 left upper/lower leg, 10/11 right upper/lower leg, 12 neck, 13 head.
            Vector3[] joints =
            {
                new Vector3(0, 0.9f, 0), new Vector3(0, 1.05f, 0), new Vector3(0, 1.18f, 0), new Vector3(0, 1.3f, 0),
                new Vector3(-0.27f, 1.42f, 0), new Vector3(-0.27f, 1.12f, 0),
                new Vector3(0.27f, 1.42f, 0), new Vector3(0.27f, 1.12f, 0),
                new Vector3(-0.1f, 0.85f, 0), new Vector3(-0.1f, 0.45f, 0),
                new Vector3(0.1f, 0.85f, 0), new Vector3(0.1f, 0.45f, 0),
                new Vector3(0, 1.47f, 0), new Vector3(0, 1.65f, 0),
            };
            int[] parents = { -1, 0, 1, 2, 3, 4, 3, 6, 0, 8, 0, 10, 3, 12 };
            Matrix[] bindPose = new Matrix[joints.Length];
            Matrix[] inverseBind = new Matrix[joints.Length];
            for (int i = 0; i < joints.Length; i++)
            {
                bindPose[i] = Matrix.CreateTranslation(parents[i] < 0 ? joints[i] : joints[i] - joints[parents[i]]);
                inverseBind[i] = Matrix.CreateTranslation(-joints[i]);
            }

            // Body parts: bone, centre, size.
            MemoryStream vertices = new MemoryStream();
            BinaryWriter v = new BinaryWriter(vertices);
            List<ushort> indices = new List<ushort>();
            Box(v, indices, new Vector3(0, 0.9f, 0), new Vector3(0.38f, 0.2f, 0.22f), 0);
            Box(v, indices, new Vector3(0, 1.075f, 0), new Vector3(0.36f, 0.15f, 0.2f), 1);
            Box(v, indices, new Vector3(0, 1.3f, 0), new Vector3(0.42f, 0.3f, 0.24f), 3);
            Box(v, indices, new Vector3(0, 1.49f, 0), new Vector3(0.1f, 0.08f, 0.1f), 12);
            Box(v, indices, new Vector3(0, 1.65f, 0), new Vector3(0.24f, 0.26f, 0.24f), 13);
            for (int side = -1; side <= 1; side += 2)
            {
                int arm = side < 0 ? 4 : 6;
                int leg = side < 0 ? 8 : 10;
                Box(v, indices, new Vector3(0.27f * side, 1.27f, 0), new Vector3(0.11f, 0.3f, 0.11f), arm);
                Box(v, indices, new Vector3(0.27f * side, 0.98f, 0), new Vector3(0.1f, 0.28f, 0.1f), arm + 1);
                Box(v, indices, new Vector3(0.1f * side, 0.65f, 0), new Vector3(0.15f, 0.4f, 0.15f), leg);
                Box(v, indices, new Vector3(0.1f * side, 0.225f, 0), new Vector3(0.13f, 0.45f, 0.13f), leg + 1);
            }

            // Clips: name, leg swing, arm raise (pi/2 points the arms forward), arm swing, arms in step (attacks
            // swing both arms together), chest lean (negative leans forward). Keyframes every eighth of a second.
            var clips = new List<(string Name, List<(int Bone, long Ticks, Matrix Transform)> Keys)>();
            foreach (var (name, legSwing, armRaise, armSwing, together, lean) in new[]
            {
                ("Default Take", 0f, 0.1f, 0.05f, false, 0f),
                ("Shamble", 0.25f, 1.4f, 0.1f, false, -0.15f),
                ("Walk1", 0.4f, 1.5f, 0.15f, false, -0.05f),
                ("Walk2", 0.45f, 1.3f, 0.2f, false, -0.1f),
                ("Attack1", 0f, 1.6f, 0.6f, true, -0.2f),
                ("Attack2", 0.1f, 1.9f, 0.8f, true, -0.3f),
                ("Run1", 0.7f, 1.2f, 0.4f, false, -0.3f),
                ("Run2", 0.8f, 1.6f, 0.3f, false, -0.35f),
            })
            {
                var keys = new List<(int, long, Matrix)>();
                for (int step = 0; step < 8; step++)
                {
                    long ticks = TimeSpan.TicksPerSecond * step / 8;
                    float swing = MathF.Sin(MathF.PI * step / 4);
                    keys.Add((3, ticks, Matrix.CreateRotationX(lean) * bindPose[3]));
                    keys.Add((4, ticks, Matrix.CreateRotationX(armRaise + armSwing * swing) * bindPose[4]));
                    keys.Add((6, ticks, Matrix.CreateRotationX(armRaise + armSwing * (together ? swing : -swing))
                        * bindPose[6]));
                    keys.Add((8, ticks, Matrix.CreateRotationX(legSwing * swing) * bindPose[8]));
                    keys.Add((10, ticks, Matrix.CreateRotationX(-legSwing * swing) * bindPose[10]));
                }
                clips.Add((name, keys));
            }
            // Die1: the body tips forward and sinks to the ground, then lies still.
            var die = new List<(int, long, Matrix)>();
            for (int step = 0; step < 8; step++)
            {
                float fall = Math.Min(step / 5f, 1);
                die.Add((0, TimeSpan.TicksPerSecond * step / 8, Matrix.CreateRotationX(-MathHelper.PiOver2 * fall)
                    * Matrix.CreateTranslation(0, 0.9f - 0.75f * fall, 0)));
            }
            clips.Add(("Die1", die));

            // The skin: one white pixel (Texture2D .xnb, SurfaceFormat.Color, one level); the diffuse colour tints it.
            Xnb("Models/ZombieSkin", new[] { Readers + "Texture2DReader" }, 0, w =>
            {
                w.Write7BitEncodedInt(1);
                w.Write((int)SurfaceFormat.Color);
                w.Write(1);
                w.Write(1);
                w.Write(1);
                w.Write(4);
                w.Write(uint.MaxValue);
            });

            Model("Zombie", SkinnedVertex, 52, vertices.ToArray(), indices, new BoundingSphere(new Vector3(0, 0.9f, 0), 1),
                new Vector3(0.45f, 0.55f, 0.4f), "SkinnedModel.SkinningDataReader, SkinnedModel", w =>
                {
                    w.Write(clips.Count);
                    foreach (var (name, keys) in clips)
                    {
                        w.Write(name);
                        w.Write(TimeSpan.TicksPerSecond);
                        w.Write(keys.Count);
                        foreach (var (bone, ticks, transform) in keys)
                        {
                            w.Write(bone);
                            w.Write(ticks);
                            Write(w, transform);
                        }
                    }
                    w.Write(joints.Length);
                    foreach (Matrix m in bindPose)
                    {
                        Write(w, m);
                    }
                    foreach (Matrix m in inverseBind)
                    {
                        Write(w, m);
                    }
                    foreach (int parent in parents)
                    {
                        w.Write(parent);
                    }
                });
        }

        /// <summary>
        /// An uncompressed DesktopGL .xnb: header, type readers, shared resource count, then what body writes.
        /// </summary>
        static void Xnb(string name, string[] readers, int sharedResources, Action<BinaryWriter> body)
        {
            MemoryStream data = new MemoryStream();
            BinaryWriter w = new BinaryWriter(data);
            w.Write(Encoding.ASCII.GetBytes("XNBd"));
            w.Write((byte)5);
            w.Write((byte)0);
            w.Write(0);                         // file size, filled in below
            w.Write7BitEncodedInt(readers.Length);
            foreach (string reader in readers)
            {
                w.Write(reader);
                w.Write(0);                     // reader version
            }
            w.Write7BitEncodedInt(sharedResources);
            body(w);
            w.Flush();
            data.Position = 6;
            w.Write((int)data.Length);
            w.Flush();

            using FileStream file = Create(name + ".xnb");
            data.WriteTo(file);
        }

        static FileStream Create(string name)
        {
            string path = Path.Combine(content, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            return File.Create(path);
        }

        static void Write(BinaryWriter w, Vector3 v)
        {
            w.Write(v.X);
            w.Write(v.Y);
            w.Write(v.Z);
        }

        static void Write(BinaryWriter w, Vector4 v)
        {
            w.Write(v.X);
            w.Write(v.Y);
            w.Write(v.Z);
            w.Write(v.W);
        }

        static void Write(BinaryWriter w, Matrix m)
        {
            foreach (float f in new[] { m.M11, m.M12, m.M13, m.M14, m.M21, m.M22, m.M23, m.M24,
                m.M31, m.M32, m.M33, m.M34, m.M41, m.M42, m.M43, m.M44 })
            {
                w.Write(f);
            }
        }
    }
}
