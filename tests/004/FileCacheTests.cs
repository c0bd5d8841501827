/*
 * Exercises FileCache, which keeps a local file per key that an update callback fills. The tests
 * follow one entry through creation, reuse, forced refresh, an index reload signalled over a DMR
 * ring, removal, expiry and a failing update, and check that non-blocking mode delivers the path
 * through the result handler.
 */
using System;
using System.IO;
using System.Threading;
using GARRETRA.EC.Utilities;
using GARRETRA.EC.Utilities.RMP;
using Xunit;

namespace Tests.Utilities
{
    public class FileCacheTests
    {
        private int m_Updates;

        /// <summary>
        /// Each call bumps m_Updates and writes the new count into the entry's file, so file text
        /// and counter together show when the cache refreshed.
        /// </summary>
        private void Update(FileCacheEntry entry)
        {
            File.WriteAllText(entry.FilePath, "v" + ++m_Updates);
        }

        [Fact]
        public void EntriesAreKeptUpdatedExpiredAndRemovedAcrossReloads()
        {
            var cache = new FileCache { Mode = AsyncObject.eMode.Blocking };
            string key = "http://host/" + Guid.NewGuid().ToString("N") + ".htm";
            TimeSpan life = TimeSpan.FromMinutes(5);

            string path = cache.Get(key, life, null, Update);
            Assert.Equal("v1", File.ReadAllText(path));
            // A check returning true keeps the file at v1, while one returning false on the next
            // call makes the cache run Update, so the file becomes v2.
            Assert.Equal(path, cache.Get(key, life, e => true, Update));
            cache.Get(key, life, e => false, Update);
            Assert.Equal("v2", File.ReadAllText(path));

            // Another process saved the index: the cache reloads it and keeps serving the entry
            FileCacheEntry before = cache.Info(key);
            // Message 101 on the machine-wide FileCacheRing makes the cache reload its index; the
            // loop waits up to 5 seconds (100 × 50 ms) for Info to hand back a new entry object.
            new DMR("FileCacheRing", DMR.eScope.Machine, true).Broadcast(101, "update", DMR.eScope.Machine);
            for (int i = 0; i < 100 && cache.Info(key) == before; i++)
                Thread.Sleep(50);
            Assert.NotSame(before, cache.Info(key));
            cache.Get(key, life, null, Update);
            cache.Get(key, life, null, Update);
            // The reloaded entry is still within its lifetime, so neither Get runs Update and the
            // count stays 2.
            Assert.Equal(2, m_Updates);

            cache.Remove(key);
            Assert.False(File.Exists(path));
            Assert.Throws<ArgumentException>(() => cache.Info(key));

            // After Remove the first call recreates the entry (3), and with a zero lifetime the
            // second finds it expired and updates again (4).
            cache.Get(key, TimeSpan.Zero, null, Update);
            cache.Get(key, TimeSpan.Zero, null, Update);
            Assert.Equal(4, m_Updates);
            // An exception from Update reaches the caller, and no entry is left behind for the
            // key.
            Assert.Throws<IOException>(() => cache.Get(key, life, null, e => { throw new IOException("offline"); }));
            Assert.Throws<ArgumentException>(() => cache.Info(key));
        }

        [Fact]
        public void NonBlockingModeHandsTheResultToTheHandler()
        {
            string key = "http://host/" + Guid.NewGuid().ToString("N") + ".png";
            string result = null;
            var done = new ManualResetEvent(false);
            var cache = new FileCache { Mode = AsyncObject.eMode.NonBlocking, DefaultResultHandler = r => { result = (string)r; done.Set(); } };

            // In NonBlocking mode Get returns null and the path reaches DefaultResultHandler
            // later; the event lets the test wait up to 5 seconds for it.
            Assert.Null(cache.Get(key, TimeSpan.FromMinutes(5), null, Update));
            Assert.True(done.WaitOne(5000));
            Assert.Equal("v1", File.ReadAllText(result));
            cache.Mode = AsyncObject.eMode.Synchronous;
            Assert.Equal(result, cache.Get(key, TimeSpan.FromMinutes(5), null, Update));
            cache.Remove(key);
        }
    }
}
