using System;
using UnityEngine;

/// <summary>
/// 菱形地图坐标转换工具
/// 【快速起步】
/// 1. 通过菱形格子尺寸构造转换器：var mapping = new DiamondMapping(new Vector2(2, 2));
/// 2. 转换点坐标：
///    - 菱形坐标转正方形坐标：mapping.DiamondToQuad()
///    - 正方形坐标转菱形坐标：mapping.QuadToDiamond()
///
/// 【其余说明】
/// 水平方向为X轴，正方向朝右
/// 垂直方向为Y轴，正方向朝上
///
/// 变换矩阵 = 缩放矩阵 x 旋转矩阵
///     缩放矩阵：m00 = 格子宽度 x 根号2 / 2，m11 = 格子高度 x 根号2 / 2
///     旋转矩阵：绕Z轴旋转45度
/// </summary>
public class DiamondMapping
{
    /// <summary>
    /// 表示菱形格子坐标的宽度和高度，单位为lattice
    /// </summary>
    private readonly Vector2 _diamondTile;

    /// <summary>
    /// 菱形-正方形变换矩阵
    /// </summary>
    private Matrix4x4 _transformMatrix;

    /// <summary>
    /// 菱形格子的宽度和高度
    /// </summary>
    public Vector2 DiamondTile
    {
        get { return _diamondTile; }
    }

    /// <summary>
    /// 初始化变换矩阵
    /// </summary>
    /// <param name="diamondTile"></param>
    public DiamondMapping(Vector2 diamondTile)
    {
        _diamondTile = diamondTile;

        // 计算出变换矩阵
        float arg = (float)Math.Sqrt(2);
        Matrix4x4 transform = Matrix4x4.identity;
        // Scaling by √2/2 cancels the √2 diagonal of a rotated unit square, so one quad cell
        // becomes a diamond exactly tile width wide and tile height tall.
        transform.m00 = _diamondTile.x * arg / 2;
        transform.m11 = _diamondTile.y * arg / 2;
        Matrix4x4 rotate = Matrix4x4.TRS(
            Vector3.zero,
            Quaternion.Euler(0, 0, 45),
            Vector3.one);

        // Order matters: points are rotated first, then scaled. With tile (2,2),
        // QuadToDiamond((1,0)) gives (1,1).
        _transformMatrix = transform * rotate;
    }

    /// <summary>
    /// 菱形坐标转正方形坐标
    /// </summary>
    /// <param name="coord"></param>
    /// <returns></returns>
    public Vector2 DiamondToQuad(Vector2 coord)
    {
        Vector4 output = new Vector4(coord.x, coord.y, 0, 1);
        // The inverse is recomputed on every call. A zero tile width or height leaves no inverse,
        // so the result is meaningless.
        output = _transformMatrix.inverse * output;
        return new Vector2(output.x, output.y);
    }

    /// <summary>
    /// 正方形坐标转菱形坐标
    /// </summary>
    /// <param name="coord"></param>
    /// <returns></returns>
    public Vector2 QuadToDiamond(Vector2 coord)
    {
        Vector4 output = new Vector4(coord.x, coord.y, 0, 1);
        output = _transformMatrix * output;
        return new Vector2(output.x, output.y);
    }
}
